/*
 * Defines an exception whose kind is held in Type and whose Message is a fixed Japanese
 * user-facing text chosen from that kind at construction. The constructor is internal, so only
 * code in the same assembly creates it.
 */
using System;

public class KwServerException : Exception
{
	public enum Types
	{
		OK,                              // その他処理が完了している。
		ServerNotFound,                  // サーバが見つかってない。
		TimedOut,                        // サーバと接続できなかった。
		ConnectionTimedOut,              // サーバから応答がなかった。
		RequestTimedOut,                 // データ送信に失敗した。
		RequestContainsSurrogatePairs,   // サロゲートペアを取り扱えなかった。
		Fatal,                           // 不明なエラー。
	};

	/// <summary>
	/// A value outside the enum, such as one cast from an int, matches no case, so _Message stays
	/// null and Message returns null.
	/// </summary>
	internal KwServerException(Types type)
	{
		Type = type;

		switch (type)
		{
		case Types.OK:
			this._Message = "処理が完了しました\n(エラーは特にありません)";
			break;
		case Types.ServerNotFound:
			this._Message = "サーバーが見つかりませんでした\nインターネットに繋がっているかどうかご確認ください";
			break;
		case Types.TimedOut:
			this._Message = "サーバーと接続できませんでした\nしばらく待ってもう一度お試しください";
			break;
		case Types.ConnectionTimedOut:
			this._Message = "サーバーから応答がありませんでした\n問題が解決しない場合は運営にお問い合わせください";
			break;
		case Types.RequestTimedOut:
			this._Message = "データ送信に失敗しました\nもう一度お試しください";
			break;
		case Types.RequestContainsSurrogatePairs:
			this._Message = "一部の絵文字や珍しい文字は\n送信することができません";
			break;
		case Types.Fatal:
			this._Message = "不明なエラーが発生しました\n運営にお問い合わせください";
			break;
		}
	}

	public Types Type { get; private set; }
	public override string Message { get { return _Message; } }

	private string _Message;
}
