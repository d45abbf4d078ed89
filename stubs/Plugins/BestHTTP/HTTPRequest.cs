// Stands in for the BestHTTP plug-in (BestHTTP.HTTPRequest): a real HTTP request on HttpClient. Send() runs it
// on a worker; its outcome (Response, Exception, State) is set and Callback is called on the engine stand-in's
// frame loop, in a frame (UnityEngine.StandIn.Player.BeginWork/EndWork, so frames wait for the answer), and
// code that polls State sees it there.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// Turns the request's headers, form fields and files into an HttpClient message when Send is
	/// called, then runs it on a worker, where a fresh socket handler enforces ConnectTimeout and a
	/// cancellation source enforces Timeout. A failed connect is reported as ConnectionTimedOut, an
	/// expired Timeout as TimedOut, and anything else as Error. Response, Exception and State are
	/// assigned together inside Player.EndWork's frame work, and any Callback runs there too.
	/// Because Send calls BeginWork and Run always reaches EndWork, frames wait until the outcome
	/// is delivered.
	/// </summary>
	public class HTTPRequest
	{
		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private readonly List<BinaryField> binaries = new List<BinaryField>();
		private volatile HTTPRequestStates state = HTTPRequestStates.Initial;

		private class BinaryField
		{
			public string fieldName;
			public byte[] content;
			public string fileName;
			public string mimeType;
		}

		public HTTPRequest(Uri uri)
		{
			Uri = uri;
			MethodType = HTTPMethods.Get;
			ConnectTimeout = TimeSpan.FromSeconds(20);
			Timeout = TimeSpan.FromSeconds(60);
		}

		public Uri Uri { get; private set; }

		public HTTPMethods MethodType { get; set; }

		public OnRequestFinishedDelegate Callback { get; set; }

		/// <summary>How long to wait for the connection to open.</summary>
		public TimeSpan ConnectTimeout { get; set; }

		/// <summary>How long to wait for the whole response once sending.</summary>
		public TimeSpan Timeout { get; set; }

		public HTTPRequestStates State
		{
			get { return state; }
		}

		/// <summary>The response, when State is Finished.</summary>
		public HTTPResponse Response { get; private set; }

		/// <summary>Why the request failed, when State is Error.</summary>
		public Exception Exception { get; private set; }

		/// <summary>Sets (or replaces) a request header.</summary>
		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>Adds a form field; any field makes the request carry a form body.</summary>
		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		/// <summary>Adds a file to the form; the form is then sent as multipart/form-data.</summary>
		public void AddBinaryData(string fieldName, byte[] content, string fileName, string mimeType)
		{
			BinaryField field = new BinaryField();
			field.fieldName = fieldName;
			field.content = content;
			field.fileName = fileName;
			field.mimeType = mimeType;
			binaries.Add(field);
		}

		public HTTPRequest Send()
		{
			state = HTTPRequestStates.Queued;
			HttpRequestMessage message = BuildMessage();
			UnityEngine.StandIn.Player.BeginWork();
			Task.Run(() => Run(message));
			return this;
		}

		private HttpRequestMessage BuildMessage()
		{
			HttpMethod method;
			switch (MethodType)
			{
				case HTTPMethods.Post: method = HttpMethod.Post; break;
				case HTTPMethods.Put: method = HttpMethod.Put; break;
				case HTTPMethods.Delete: method = HttpMethod.Delete; break;
				default: method = HttpMethod.Get; break;
			}
			HttpRequestMessage message = new HttpRequestMessage(method, Uri);
			if (binaries.Count > 0)
			{
				MultipartFormDataContent form = new MultipartFormDataContent();
				foreach (KeyValuePair<string, string> field in fields)
				{
					form.Add(new StringContent(field.Value ?? string.Empty), field.Key);
				}
				foreach (BinaryField binary in binaries)
				{
					ByteArrayContent file = new ByteArrayContent(binary.content ?? new byte[0]);
					if (!string.IsNullOrEmpty(binary.mimeType))
					{
						file.Headers.ContentType = new MediaTypeHeaderValue(binary.mimeType);
					}
					form.Add(file, binary.fieldName, binary.fileName ?? binary.fieldName);
				}
				message.Content = form;
			}
			else if (fields.Count > 0)
			{
				message.Content = new FormUrlEncodedContent(fields);
			}
			foreach (KeyValuePair<string, string> header in headers)
			{
				if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
				{
					message.Content.Headers.Remove(header.Key);
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return message;
		}

		private async Task Run(HttpRequestMessage message)
		{
			state = HTTPRequestStates.Processing;
			bool connectTimedOut = false;
			TimeSpan connectTimeout = ConnectTimeout;
			HTTPResponse response = null;
			Exception error = null;
			HTTPRequestStates outcome;

			SocketsHttpHandler handler = new SocketsHttpHandler();
			handler.UseCookies = false;
			handler.ConnectCallback = async (context, token) =>
			{
				Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
				socket.NoDelay = true;
				using (CancellationTokenSource connectCts = CancellationTokenSource.CreateLinkedTokenSource(token))
				{
					if (connectTimeout > TimeSpan.Zero)
					{
						connectCts.CancelAfter(connectTimeout);
					}
					try
					{
						await socket.ConnectAsync(context.DnsEndPoint, connectCts.Token).ConfigureAwait(false);
					}
					catch (OperationCanceledException) when (!token.IsCancellationRequested)
					{
						socket.Dispose();
						connectTimedOut = true;
						throw new TimeoutException("No connection to " + context.DnsEndPoint + " within " + connectTimeout);
					}
					catch
					{
						socket.Dispose();
						throw;
					}
				}
				return new NetworkStream(socket, true);
			};

			using (HttpClient client = new HttpClient(handler))
			using (CancellationTokenSource cts = new CancellationTokenSource())
			{
				client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
				if (Timeout > TimeSpan.Zero)
				{
					cts.CancelAfter(Timeout);
				}
				try
				{
					using (HttpResponseMessage res = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
					{
						byte[] body = await res.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
						response = new HTTPResponse((int)res.StatusCode, res.ReasonPhrase, body);
					}
					outcome = HTTPRequestStates.Finished;
				}
				catch (Exception e)
				{
					if (connectTimedOut)
					{
						outcome = HTTPRequestStates.ConnectionTimedOut;
					}
					else if (e is OperationCanceledException && cts.IsCancellationRequested)
					{
						outcome = HTTPRequestStates.TimedOut;
					}
					else
					{
						outcome = HTTPRequestStates.Error;
						// A refused or unreachable connection is reported as the socket's own error.
						SocketException socketError = e.InnerException as SocketException;
						error = socketError != null ? socketError : e;
					}
				}
				finally
				{
					message.Dispose();
				}
			}

			UnityEngine.StandIn.Player.EndWork(() =>
			{
				Response = response;
				Exception = error;
				state = outcome;
				if (Callback != null)
				{
					try
					{
						Callback(this, response);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			});
		}
	}
}
