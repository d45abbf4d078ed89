/*
 * Contract for objects that expose a gtEventHandler and register callbacks per enum event type, as
 * delegates or reflected methods with user data. Callbacks can be removed for a whole type or for
 * one function, and gtEvents are raised through it.
 */
using System;
using System.Reflection;

namespace pellaNo
{
	public interface IGtEventHandler
	{
		gtEventHandler EventHandler{ get; }
		
		void AddCallback( Enum type, gtEventHandler.CallbackFunction func, object userData );
		
		void AddCallback( Enum type, MethodInfo method, object userData );
		
		void RemoveCallbacks( Enum type );
		
		void RemoveCallbacks( Enum type, gtEventHandler.CallbackFunction func );
		
		void Raise( gtEvent pEvent );
	}
}
