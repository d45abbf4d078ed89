/*
 * Plain data holder for shutdown state: boot and payment messages, payment, spending and refund
 * switches, and stop times.
 */
using System;

public class CloseStatus
{
	public bool has_boot_message;

	public string boot_message;

	public bool warn_payment;

	public string warn_payment_message;

	public bool stop_payment;

	public bool stop_spending;

	public bool enable_refund;

	public double stop_service;

	public double stop_refund;

	public DateTime stop_serviceDate;

	public DateTime stop_refundDate;
}
