/*
 * Drives a KwServerRequest client against the bleeper and avatar REST categories. Start opens the
 * connection and authorizes, showing connectButton only from the success callback. Authenticate
 * then starts the closet, wearing-get and wearing-put requests back to back. All methods share the
 * one comm object: each sets Method, calls Clear, fills Category, Action, Parameters and Query,
 * and sends. The callbacks read results from the response argument or from comm.ResponseData.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Sollevik;
using Sollevik.SollevikRestAPI;
using Sollevik.Library;
using MiniJSON;
using UnityEngine;

namespace veldeRex.DebugTool {
	public class DebugTool_AhyaAuthButton : MonoBehaviour {
		public GameObject connectButton;
		/// <summary>
		/// Single request object used by every method below, so only one request's fields are held
		/// at a time.
		/// </summary>
		private KwServerRequest comm;

		private void Start() {
			comm = new KwServerRequest();
			comm.InitConnection();
			// The first callback receives a session and shows the button. The second callback and
			// the error callback both hide it.
			comm.Authorize(session => { connectButton.SetActive(true); }, () => { connectButton.SetActive(false); },
					err => {
						connectButton.SetActive(false);
					});
		}

		private void Update() {
		}

		/// <summary>
		/// Despite the name, nothing is authorized here. It only starts three avatar requests in a
		/// row without waiting for any response.
		/// </summary>
		public void Authenticate() {
			GetAvatarCloset();
			GetAvatarWearing();
			PutAvatarWearing();
		}

		private void PostFeed() {
			comm.Method = HTTPMethods.Post;
			comm.Clear();
			comm.Category = "bleeper";
			comm.Action = "status";
			comm.Query["mentions"] = string.Empty;
			comm.Query["text"] = "投稿テスト('ω')( 'ω)(  ')(   )('  )(ω' )('ω')ｺﾞﾛｺﾞﾛ";
			comm.Query["spot"] = "off";
			comm.Query["re"] = null;
			// This method's callbacks log comm.ResponseData instead of the response argument, and
			// exceptions go to LogException.
			StartCoroutine(comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(comm.ResponseData.Content.ToString());
					else
						gtLogger.LogSuccess(comm.ResponseData.Content.ToString());
				}, e => { gtLogger.LogException(e); }));
		}

		private void DeleteFeed(int sid) {
			comm.Method = HTTPMethods.Delete;
			comm.Clear();
			comm.Category = "bleeper";
			comm.Action = "status";
			// The id goes in as a string parameter; for example, sid 42 adds "42".
			comm.Parameters.Add(sid.ToString());
			comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(comm.ResponseData.Content.ToString());
					else
						gtLogger.LogSuccess(comm.ResponseData.Content.ToString());
				});
		}

		private void DeleteFollowings(int uid) {
			comm.Method = HTTPMethods.Delete;
			comm.Clear();
			comm.Category = "bleeper";
			comm.Action = "followings";
			comm.Parameters.Add(uid.ToString());
			comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else
						gtLogger.LogSuccess(response.Content.ToString());
				});
		}

		private void PostFollowings(int uid) {
			comm.Method = HTTPMethods.Post;
			comm.Clear();
			comm.Category = "bleeper";
			comm.Action = "followings";
			comm.Parameters.Add(uid.ToString());
			StartCoroutine(comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else
						gtLogger.LogSuccess(response.Content.ToString());
				}));
		}

		private void GetFollowings(int uid) {
			comm.Method = HTTPMethods.Get;
			comm.Clear();
			comm.Category = "bleeper";
			comm.Action = "followings";
			comm.Parameters.Add(uid.ToString());
			StartCoroutine(comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else {
						// Content is cast to object[] for the length check, then to
						// Dictionary<string, object>[] for the loop. The runtime array must
						// therefore really be a Dictionary<string, object>[]; an object[] that
						// merely holds dictionaries fails the second cast.
						if (((object[]) response.Content).Length > 0) {
							foreach (Dictionary<string, object> following in ((Dictionary<string, object>[]) response.Content)) {
								gtLogger.Log(following["uid"].ToString());
								gtLogger.Log(following["mutual"].ToString());
								gtLogger.Log(following["friendship"].ToString());
							}
						}
					}
				}));
		}

		private void GetTimeLine() {
			comm.Method = HTTPMethods.Get;
			comm.Clear();
			comm.Category = "bleeper";
			comm.Action = "user_timeline";
			// Requests the timeline for the fixed parameter "1".
			comm.Parameters.Add("1");
			StartCoroutine(comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else {
						gtLogger.LogSuccess(response.Content.ToString());
						if (((object[]) response.Content).Length > 0) {
							foreach (Dictionary<string, object> feedEntry in ((Dictionary<string, object>[]) response.Content)) {
								// Logs every key of each entry, then fixed fields read from the
								// entry and from its nested data dictionary. A missing key throws
								// KeyNotFoundException inside the callback.
								foreach (string key in feedEntry.Keys)
									gtLogger.Log(key);
								gtLogger.Log("ふぃーど(" + feedEntry["posted_at"] + ")");
								Dictionary<string, object> data = (Dictionary<string,object>) feedEntry["data"];
								gtLogger.Log(string.Format("投稿ID {0}", data["id"]));
								gtLogger.Log(string.Format("メンション {0}", data["mentions"]));
								gtLogger.Log(string.Format("本文「{0}」", data["text"]));
								gtLogger.Log(string.Format("位置 {0}", data["spot_id"]));
								gtLogger.Log(string.Format("返信先 {0}", data["in_reply_to"]));
								gtLogger.Log(string.Format("投稿日時 {0}", data["created_at"]));

								gtLogger.Log(string.Format("ファボ数 {0}", feedEntry["num_favorited"]));
								gtLogger.Log(string.Format("自分ファボった?: {0}", feedEntry["is_favorited_by_you"]));
							}
						}
					}
				}));
		}

		private void PostFavorites(int sid) {
			comm.Method = HTTPMethods.Post;
			comm.Clear();
			comm.Category = "bleeper";
			comm.Action = "favorites";
			comm.Parameters.Add(sid.ToString());
			comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else
						gtLogger.LogSuccess(response.Content.ToString());
				});
		}

		private void GetAvatarCloset() {
			comm.Method = HTTPMethods.Get;
			comm.Clear();
			comm.Category = "avatar";
			comm.Action = "closet";
			StartCoroutine(comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else
						gtLogger.LogSuccess(response.Content.ToString());
					// This loop sits outside the if/else, so it runs after either branch. It casts
					// Content the same way as GetFollowings.
					foreach (Dictionary<string, object> closetEntry in ((Dictionary<string, object>[]) response.Content)) {
						gtLogger.Log(string.Format("{0}x{1}({2})", closetEntry["id"].ToString(), closetEntry["quantity"].ToString(), closetEntry["giftable_quantity"].ToString()));
					}
				}));
		}

		private void GetAvatarWearing() {
			comm.Method = HTTPMethods.Get;
			comm.Clear();
			comm.Category = "avatar";
			comm.Action = "wearing";
			comm.Parameters.Add("1");
			comm.Query["filter"] = string.Empty;
			StartCoroutine(comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else
						gtLogger.LogSuccess(response.Content.ToString());
					// Wearing data is one string-keyed dictionary, logged with each key and value
					// joined by an underscore.
					foreach (KeyValuePair<string, object> kpv in ((Dictionary<string, object>) response.Content))
						gtLogger.Log(string.Format("{0}_{1}", kpv.Key, kpv.Value));
				}));
		}

		private void PutAvatarWearing() {
			comm.Method = HTTPMethods.Put;
			comm.Clear();
			comm.Category = "avatar";
			comm.Action = "wearing";
			// Random.Range with int arguments excludes the upper bound, so it returns 0 or 1.
			// Times 7, tops is sent as "0" or "7".
			comm.Query["tops"] = (UnityEngine.Random.Range(0, 2) * 7).ToString();
			StartCoroutine(comm.SendRequest(response => {
					if (response.IsError)
						gtLogger.LogError(response.ErrorCode.ToString(), response.Reason);
					else
						gtLogger.LogSuccess(response.Content.ToString());
					foreach (KeyValuePair<string, object> kpv in ((Dictionary<string, object>) response.Content))
						gtLogger.Log(string.Format("{0}_{1}", kpv.Key, kpv.Value));
				}));
		}
	}
}
