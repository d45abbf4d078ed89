/*
 * Events a chat window reports: Opened is 0 and Closed is 1.
 */
using pellaNo;

public enum stKwChatEventType
{
	Opened,
	Closed,
};
