/// <summary>
/// サーバーAPIスーパークラス.
/// </summary>
[System.Serializable]
public abstract class ServerAPI : AsyncAPI<ServerManager>
{
	/** メソッド. */
	public enum Method
	{
		/** GET. */
		GET = 0,
		/** POST. */
		POST,
		/** PUT. */
		PUT,
		/** DELETE. */
		DELETE,
	};

	/** 終点URL. */
	private const string ENDPOINT_URL = "https://game-server.example/api";

	private const float TIME_OUT_SECONDS = 10; //!< 無反応でタイムアウトになるまでの秒数.

	/// <summary>
	/// mStatus and mMessage hold the "status" and "message" of the last response, and are reset to
	/// 0 and null by OnError.
	/// </summary>
	private Method   mMethod;
	private int      mStatus;
	private string   mMessage;

	/**
	 * コンストラクタ.
	 */
	public ServerAPI(string iName, Method iMethod) : this(iName, iMethod, null) {}
	public ServerAPI(string iName, Method iMethod, ST_Event<ServerAPI> iCallback) : base(iName, Connect(iCallback))
	{
		this.mMethod   = iMethod;
		this.mStatus   = 0;
		this.mMessage  = null;
	}

	/**
	 * ステータスを取得する.
	 */
	public int GetStatus()
	{
		return this.mStatus;
	}

	/**
	 * メッセージを取得する.
	 */
	public string GetMessage()
	{
		return this.mMessage;
	}

	/**
	 * 通信を実行する(コルーチン).
	 */
	protected override System.Collections.IEnumerator Process()
	{
		// The WWW is disposed when the using block exits, whether the request succeeded, failed or
		// timed out.
		using(UnityEngine.WWW aWWW = this.CreateWWW())
		{
			if(aWWW == null)
			{
				yield break;
			}

			float aSeconds = 0;

			// The timeout counts the game's delta time after each frame waited, so the request is
			// given up on after about TIME_OUT_SECONDS of play time.
			while(aSeconds < TIME_OUT_SECONDS)
			{
				if(aWWW.isDone)
				{
					// The manager gets the response headers only when the request completes within
					// the timeout.
					this.GetManager<ServerManager>().ReceiveResponseHeaders(aWWW.responseHeaders);
					break;
				}

				yield return null;

				aSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
			}

			// The order matters: a completed request without error is a response, a request still
			// pending at the limit is a timeout, and any other case reports the WWW's own error
			// text.
			if(aWWW.isDone && aWWW.error == null)
			{
				this.OnResponse(aWWW.text);
			}
			else if(aSeconds >= TIME_OUT_SECONDS)
			{
				this.OnError("Request is timeout.");
			}
			else
			{
				this.OnError(aWWW.error);
			}
		}
	}

	/**
	 * パスを取得する.
	 */
	protected abstract string GetPath();

	/**
	 * パラメータを取得する.
	 */
	protected virtual string GetParameters()
	{
		return null;
	}

	/**
	 * レシーブデータから値を参照する.
	 */
	protected virtual void OnReceive(ST_JSONParameters iParameters) {}

	/**
	 * パラメータを生成する.
	 */
	protected string MakeParameters(string iFormat, params object[] iParameters)
	{
		int      aLength = iParameters.Length;
		string[] aValues = new string[aLength];

		for(int i=0; i<aLength; ++i)
		{
			// Each argument is escaped on its own while the format string is not, so literal "&"
			// and "=" in the format stay separators. A null argument stays null and string.Format
			// renders it as empty: "uid={0}" with 5 gives "uid=5".
			aValues[i] = (iParameters[i] != null) ? UnityEngine.WWW.EscapeURL(iParameters[i].ToString()) : null;
		}

		return string.Format(iFormat, aValues);
	}

	/**
	 * Base64エンコード.
	 */
	protected string EncodeBase64(string iString)
	{
		byte[] aBytes = System.Text.Encoding.UTF8.GetBytes(iString);

		return System.Convert.ToBase64String(aBytes);
	}

	/**
	 * Base64デコード.
	 */
	protected string DecodeBase64(string iString)
	{
		byte[] aBytes = System.Convert.FromBase64String(iString);

		return System.Text.Encoding.UTF8.GetString(aBytes);
	}

	/**
	 * WWWを生成する.
	 */
	private UnityEngine.WWW CreateWWW()
	{
		string aURL       = ENDPOINT_URL + this.GetPath();
		string aParameter = this.GetParameters();

		this.Log("ServerAPI::CreateWWW()");
		this.Log("Method = "    + this.mMethod);
		this.Log("URL = "       + aURL);
		this.Log("aParameter = "+ aParameter);

		byte[] aBody = null;

		// GET puts the parameters in the query string and POST sends them as a UTF-8 body; for any
		// other method the parameters are neither appended nor sent.
		switch(this.mMethod)
		{
		case Method.GET:
			{
				if(aParameter != null)
				{
					aURL = aURL +"?"+ aParameter;
				}
			}
			break;

		case Method.POST:
			{
				if(aParameter != null)
				{
					aBody = System.Text.Encoding.UTF8.GetBytes(aParameter);
				}
			}
			break;

		default:
			break;
		}

		return new UnityEngine.WWW(aURL, aBody, this.GetManager<ServerManager>().GetHeaders());
	}

	/**
	 * レスポンスを受け取る.
	 */
	private void OnResponse(string iText)
	{
		this.Log("ServerAPI::OnResponse(" + iText + ")");

		ST_JSONParameters aParameters = new ST_JSONParameters(iText);

		this.mStatus = aParameters.GetInt("status");
		try
		{
			this.mMessage  = aParameters.GetString("message");
		}
		catch(System.InvalidCastException)
		{
			// "message" may be a JSON object rather than a string: each pair is then written as
			// "[key:value]", so {"a":1,"b":2} becomes "[a:1][b:2]". If that also fails, the
			// message is null.
			try
			{
				System.Collections.Generic.Dictionary<string, object> aMap
					=  aParameters.GetMap("message").GetDirect();

				this.mMessage = string.Empty;

				foreach(System.Collections.Generic.KeyValuePair<string, object> aPair in aMap)
				{
					this.mMessage += string.Format("[{0}:{1}]", aPair.Key, aPair.Value);
				}
			}
			catch(System.Exception)
			{
				this.mMessage = null;
			}
		}

		// Subclasses read their "content" here, after status and message are set.
		this.OnReceive(aParameters);
	}

	/**
	 * エラー時の処理.
	 */
	private void OnError(string iError)
	{
		this.Log("ServerAPI::OnError(" + iError + ")");

		// Clears the last status and message so a failed call never shows stale values, and flags
		// the call as failed.
		this.mStatus  = 0;
		this.mMessage = null;
		this.SetError(true);
	}
}
