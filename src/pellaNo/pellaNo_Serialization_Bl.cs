using System.Security.Cryptography;

namespace pellaNo
{
	namespace Serialization
	{
		public enum ESaveMethod
		{
			kPlayerPref = 0,					// Store in cluster played
			kLocalFile,							// Store local to device for sessions
			kWebServer							// Store on Sollevik remote WebServer
		};
		
		/// <summary>
		/// Both directions return a BlErrorCode, where kSuccess means the buffer was fully handled.
		/// </summary>
		public interface IGtSerializable
		{
			BlErrorCode SerializeOut (gtBuffer buffer);		// Write into buffer
			BlErrorCode SerializeIn (gtBuffer buffer);		// Read from buffer
		};
	}
}
