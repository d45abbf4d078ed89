/*
 * Passes inherit-code requests to native iOS functions linked into the player. Each call registers
 * the caller's callbacks on static InheritCodeHandler events, packs the arguments into a JSON
 * array and calls the native entry point, leaving InheritCodeHandler to deliver the outcome.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;


namespace Sollevik {
	public class InheritCodeIosService : IInheritCodeService {
        
        /// <summary>
        /// "__Internal" binds to symbols statically linked into the iOS build, which is why each
        /// call below first checks the platform.
        /// </summary>
        [DllImport ("__Internal", EntryPoint="SY_InheritCode_CreateWithPassword")]
        static extern void SY_InheritCode_CreateWithPassword (string json);
        
        [DllImport ("__Internal", EntryPoint="SY_InheritCode_UpdatePassword")]
        static extern void SY_InheritCode_UpdatePassword (string json);

		/// <summary>
		/// ios用サービスの作成
		/// </summary>
		public InheritCodeIosService() {

		}

		/// <summary>
		/// 指定のパスワードにて引き継ぎコードを作成
		/// </summary>
		/// <param name="password">Password.</param>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onError">On error.</param>
		public void CreateWithPassword(String password, Action<InheritCode> onSuccess, Action<Error> onError) {
			// On any other platform nothing is sent and neither callback runs.
			if (RuntimePlatform.IPhonePlayer == Application.platform) {
				InheritCodeHandler.didCreateWithPasswordEvent += onSuccess;
				InheritCodeHandler.didFailEvent += onError;
				// The password is sent as a one-element JSON array, e.g. ["pw"].
				string json = JsonFx.JsonWriter.Serialize(new object[]{password});
				SY_InheritCode_CreateWithPassword(json);
			}
		}

		/// <summary>
		/// 自身の引き継ぎコードのパスワードを更新
		/// </summary>
		/// <param name="inhertCode">Inhert code.</param>
		/// <param name="password">Password.</param>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onError">On error.</param>
		public void UpdatePassword(String inhertCode, String password, Action<InheritCode> onSuccess, Action<Error> onError) {
			if (RuntimePlatform.IPhonePlayer == Application.platform) {
				InheritCodeHandler.didResetPasswordEvent += onSuccess;
				InheritCodeHandler.didFailEvent += onError;
				// Serialized in order, code first and then password.
				string json = JsonFx.JsonWriter.Serialize(new object[]{inhertCode, password});
				SY_InheritCode_UpdatePassword(json);
			}
		}
    }
}
