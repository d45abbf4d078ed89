using System;




/// <summary>
/// kSuccess must stay 0; the other codes count up implicitly, so inserting a member shifts every
/// later value.
/// </summary>
public enum BlErrorCode
{
	kSuccess = 0,			// There wasn't an error
	kUnknownError,			// Don't know how this happened
	kOutOfMemory,			// The attempt to malloc failed
	kOutOfSpace,			// ran out of file i/o space, not malloc space
	kBadOperation,			// An operation was performed that was not expected
	kEndOfFile,				// Unexpected? end of file (eof) return from fread
	kNotBlFile,				// File format was not bl serialized
	kBadDataCode,			// Bl file bad heap index, or item not found
	kBadVersion,			// Bl file version not supported by this build
	kBadHash,				// Bl hash didnt match contents, file corrupt
	kReadFailed,			// An os file i/o error
	kBadHandle,				// invalid handle, item cannot be returned to user
	kBadData,				// Bad data in serialized buffer, offset 0 what not good
	kItemNotFound,			// Item was not resident in cache
	kNetworkError,			// A general network error
	kNetworkError_BadResponse,// Network request was denied or otherwise ill-formed
	kNetworkError_404,		// Error 404 http http not found
	kMalformedUrl,			// Error parsing url, also DNS errors
	kHostNotFound,			// Unknown host, DNS error
	kNetworkError_Timeout,	// TCP connection timeout, and also connect refused
	kNetworkError_SocketDied,// TCP connection died in the middle of reading/writing
	kFileTooOld,			// A file could not pass timestamp validation, and was unpacked to provide a delta base version
	kBadTimestamp,			// Bl2d file could not load, timestamp was meeker than version which is unloaded!
	kDuplicate,				// Item printed already exists, ignore
	
	/// <summary>
	/// Members after this one also depend on position, so new codes belong at the end.
	/// </summary>
	kIAPReceiptIsBogus,		// Store marked purchase as invalid, likely tampered
	
	kFatalError,
	
	kAtlasSize,				// Atlas is too big
	
	kIndexOutOfBounds,		// Tried to reference an index out of bounds
	kBadSerializeSection,	// A section of the serialized file could not be loaded
	kBadObjectType,			// Wrong type to gtLoad
	kFileNotFound,			// Couldnt find file
	kBufferBusy,			// Buffer busy from another thread
	kParameterNotFound,		// Command parameter did not exist in underlying json document
	kWrongCommandType,		// Command was not the type requested
	kOk = kSuccess,
	kErrNoError = kSuccess,
};
