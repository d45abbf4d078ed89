using UnityEngine;

namespace Sollevik {
	/// <summary>
	/// Credential kind names that are passed as plain strings, so their values must not change.
	/// </summary>
	public sealed class CredentialType {
        public const string AndroidId = "udid-android_id";
        public const string SimSerialNumber = "udid-sim_serial_number";
        public const string Uiid = "uiid";
    }

    /// <summary>
    /// An API's error type.
    /// </summary>
    public class ErrorType {
        /**
          * A request's parameter is invalid.
          */
        public const int InvalidParameters = 10000;

        /**
          * An error of user authentication.
          */
        public const int InvalidCredentials = 10001;

        /**
          * An error of session authentication.
          */
        public const int InvalidSession = 10002;

        /**
          * An error of account recovery token authentication.
          */
        public const int InvalidAccountRecoveryToken = 10003;

        /**
          * An error of email validation token authentication.
          */
        public const int InvalidEmailValidationToken = 10004;

        /**
          * An error of SNS credential authentication.
          */
        public const int InvalidSnsCredential = 10005;


        /**
          * The account hasn't been found.
          */
        public const int NotFound = 10100;

        /**
          * A request has been sent before a response to the preceding request.
          */
        public const int NotLoadedYet = 10101;

        /**
          * An action is allowed to authenticated user only.
          */
        public const int NotAuthenticated = 10102;

        /**
          * A user isn't authorized for the action.
          */
        public const int NotAuthorized = 10103;


        /**
          * A request might not include a required parameter, app_id or platform.
          */
        public const int MissingAppIdOrPlatform = 10200;

        /**
          * A request might not include a required parameter, session_id.
          */
        public const int MissingSessionId = 10201;

        /**
         * A request might not include a required parameter, device_token.
         */
        public const int MissingDeviceToken = 10202;

        
        /**
          * A resource has been updated so far.
          */
        public const int NothingToUpdate = 10300;

        /**
          * A resource has already existed.
          */
        public const int AlreadyExists = 10301;

        /**
          * A resource has already existed, SQL接続エラー.
          */
        public const int DuplicateEntry = 23000;
        
        
        /**
          * A purchase request's receipt might not be valid.
          */
        public const int InvalidReceipt = 10401;

        /**
          * 商品が認識できない場合
          */
        public const int InvalidProduct = 10402;
        
        /**
          * 残高反映可能な状態で処理済の場合
          */
        public const int AlreadyProcessedTransaction = 10403;

        
        /**
          * Client's internal error method.
          */
        // Internal error
        public const int ServiceNotFound = 20000;
        /// <summary>
        /// The 2000x codes are client-side errors. 20002 is not assigned.
        /// </summary>
        public const int MethodNotFound = 20001;
        public const int InvalidModel = 20003;
        /// <summary>
        /// GetMockError uses -1001 for its "No network" error.
        /// </summary>
        public const int Timeout = -1001;
        /// <summary>
        /// GetMockError uses 500 for its generic error.
        /// </summary>
        public const int Server = 500;
        /// <summary>
        /// GetMockError uses 123456789 for "User cancelled".
        /// </summary>
        public const int UserCancel = 123456789;
    }
}
