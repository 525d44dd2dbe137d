/*
 * Calls into the Android activity through raw JNI. Initialize finds the activity class, takes a
 * global reference to its static sInstance field and caches method IDs for the review, banner,
 * full-screen ad and tracking calls; the public methods then invoke those IDs with arguments
 * converted by MakeParams. OnCreateActivity reruns the lookup and OnDestroyActivity clears the
 * initialized flag. The full-screen ad flag is set when an ad is shown and cleared by
 * OnFinishFullScreenAds, and each change asks Game to update its ads.
 */
using System;
using UnityEngine;

// Android側の処理
public class Native : ST_Singleton<Native> 
{
    /// <summary>
    /// Slash-separated, as FindClass expects; CombinePackage appends the class name.
    /// </summary>
    private const string ACTIVITY_PACKAGE = "com/summer/time/studio/MillionAsteroid";
    private const string ACTIVITY_CLASS_NAME = "MainActivity";

	/// <summary>
	/// One zeroed argument entry passed to the calls that take no parameters.
	/// </summary>
	private static readonly jvalue[] NO_PARAMS = { new jvalue() };


	private bool	mIsInitialize;
	private bool	mIsFullScreenAds;
	private IntPtr	mReference_Activity;
    private IntPtr  mFunction_OpenReview;
	private IntPtr	mFunction_InitializeBanner;
	private IntPtr	mFunction_TerminateBanner;
	private IntPtr	mFunction_ShowFullScreenAds;
	private IntPtr	mFunction_ScreenTracking;
	private IntPtr	mFunction_EventTracking_CA;
	private IntPtr	mFunction_EventTracking_CAL;
	private IntPtr	mFunction_EventTracking_CALV;
    
	// 初期化した
	public bool IsInitialize()
	{
		return  this.mIsInitialize;
	}

	// フルスクリーン広告を表示する事が出来るか
	public bool IsFullScreenAds()
	{
		return  this.mIsFullScreenAds;
	}

	// レビューページを開く
	public void OpenReview()
	{
		// The call goes straight through on the cached handles; nothing checks IsInitialize first.
		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_OpenReview, NO_PARAMS );
	}

	// バナー広告の初期化
	public void InitializeBanner()
	{
		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_InitializeBanner, NO_PARAMS );
	}

	// バナー広告の終了
	public void TerminateBanner()
	{
		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_TerminateBanner, NO_PARAMS );
	}

	// フルスクリーン広告の表示
	public void ShowFullScreenAds()
	{
		// The flag is raised before UpdateAds so that Game sees the ad as showing.
		this.mIsFullScreenAds = true;

		// 広告を停止する
		ST_Singleton<Game>.GetInstance().UpdateAds();

		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_ShowFullScreenAds, NO_PARAMS );
	}

	// スクリーン履歴
	public void ScreenTracking( string iScreenName )
	{
		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_ScreenTracking, MakeParams(iScreenName) );
	}

	// イベント履歴
	public void EventTracking( string iCategory, string iAction )
	{
		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_EventTracking_CA, MakeParams(iCategory, iAction) );
	}

	// イベント履歴
	public void EventTracking( string iCategory, string iAction, string iLabel )
	{
		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_EventTracking_CAL, MakeParams(iCategory, iAction, iLabel) );
	}

	// イベント履歴
	public void EventTracking( string iCategory, string iAction, string iLabel, long iValue )
	{
		// iValue is a long, so MakeParams fills the j slot that matches the "J" descriptor.
		AndroidJNI.CallVoidMethod( this.mReference_Activity, mFunction_EventTracking_CALV, MakeParams(iCategory, iAction, iLabel, iValue) );
	}

	// 初期化する.
	protected override void Initialize()
	{
		// Everything is zeroed first, so a failed lookup leaves IsInitialize false and every
		// handle zero.
		this.mIsInitialize				= false;
		this.mIsFullScreenAds			= false;
		this.mReference_Activity		= IntPtr.Zero;
		this.mFunction_OpenReview		= IntPtr.Zero;
		this.mFunction_InitializeBanner	= IntPtr.Zero;
		this.mFunction_TerminateBanner	= IntPtr.Zero;
		this.mFunction_ShowFullScreenAds= IntPtr.Zero;
		this.mFunction_ScreenTracking	= IntPtr.Zero;
		this.mFunction_EventTracking_CA	= IntPtr.Zero;
		this.mFunction_EventTracking_CAL= IntPtr.Zero;
		this.mFunction_EventTracking_CALV = IntPtr.Zero;
		
		// メインクラスを取得する
		string		aPackage		= CombinePackage( ACTIVITY_PACKAGE, ACTIVITY_CLASS_NAME );
		IntPtr		aClass			= AndroidJNI.FindClass( aPackage );
		// If the class is missing, the error is logged and the pending Java exception cleared, so
		// later JNI calls are not made with one outstanding.
		if( IntPtr.Zero.Equals(aClass) )
		{
			Debug.LogError( string.Format("Class \"{0}\" is not found.", aPackage) );
			AndroidJNI.ExceptionClear();
			return;
		}

		// メインクラスのインスタンスを取得する
		IntPtr		anInstanceField	= AndroidJNI.GetStaticFieldID(aClass, "sInstance", ST_JNISignature.Class(aPackage));
		IntPtr		anInstanceValue	= AndroidJNI.GetStaticObjectField( aClass, anInstanceField);
		// A global reference keeps the activity instance valid after this call returns, unlike the
		// local reference from GetStaticObjectField.
		this.mReference_Activity	= AndroidJNI.NewGlobalRef(anInstanceValue);
		
		
		// 呼ばれる関数を見付ける
		this.mFunction_OpenReview			= AndroidJNI.GetMethodID(aClass, "OpenReview", ST_JNISignature.Function("V"));
		this.mFunction_InitializeBanner 	= AndroidJNI.GetMethodID(aClass, "InitializeBanner", ST_JNISignature.Function("V"));
		this.mFunction_TerminateBanner  	= AndroidJNI.GetMethodID(aClass, "TerminateBanner", ST_JNISignature.Function("V"));
		this.mFunction_ShowFullScreenAds	= AndroidJNI.GetMethodID(aClass, "ShowFullScreenAds", ST_JNISignature.Function("V"));
		this.mFunction_ScreenTracking 		= AndroidJNI.GetMethodID(aClass, "ScreenTracking", ST_JNISignature.Function("V", "Ljava/lang/String;"));
		// The three EventTracking overloads share one name and differ only by signature, so each
		// needs its own method ID.
		this.mFunction_EventTracking_CA   	= AndroidJNI.GetMethodID(aClass, "EventTracking", ST_JNISignature.Function("V", "Ljava/lang/String;", "Ljava/lang/String;"));
		this.mFunction_EventTracking_CAL   	= AndroidJNI.GetMethodID(aClass, "EventTracking", ST_JNISignature.Function("V", "Ljava/lang/String;", "Ljava/lang/String;", "Ljava/lang/String;"));
		this.mFunction_EventTracking_CALV	= AndroidJNI.GetMethodID(aClass, "EventTracking", ST_JNISignature.Function("V", "Ljava/lang/String;", "Ljava/lang/String;", "Ljava/lang/String;", "J"));

		this.mIsInitialize = true;

	}
	
	// アクティビティを作成したのを通知する
	private void OnCreateActivity()
	{
		this.Initialize();
	}

	// アクティビティを破棄したのを通知する
	private void OnDestroyActivity()
	{
		// Only the flag is cleared; the cached handles stay as they were.
		this.mIsInitialize = false;
	}
	
	// フルスクリーン広告を閉じ終わった
	private void OnFinishFullScreenAds()
	{
		this.mIsFullScreenAds = false;

		// 広告を再生する
		ST_Singleton<Game>.GetInstance().UpdateAds();
	}

	private static string CombinePackage( string iFirst, string iSecond )
	{
		return iFirst + "/" + iSecond;
	}

	
	/// <summary>
	/// Fills one jvalue per argument by its exact runtime type: bool, byte, char, short, int, long,
	/// float and double use their own slot, and strings become new Java strings. For ("Menu",
	/// "Tap", "Play", 5L) the first three fill l and the last fills j. Types must match the Java
	/// signature exactly, since an int where a long is expected fills i instead, and a null
	/// argument fails at GetType.
	/// </summary>
	static jvalue[] MakeParams( params object[] iParams )
	{
		var		aParameters	    = new jvalue[ iParams.Length ];
		for( int i=0; i<aParameters.Length; i++ )
		{
			var aParameter	    = new jvalue();
			var aValue		    = iParams[i];
			var aType			= aValue.GetType();
			if( aType == typeof(System.Boolean) )
			{
				aParameter.z =  (System.Boolean)aValue;
            }
            else if (aType == typeof(System.Byte))
            {
                aParameter.b =  (System.Byte)aValue;
            }
            else if (aType == typeof(System.Char))
            {
                aParameter.c =  (System.Char)aValue;
            }
            else if (aType == typeof(System.Int16))
            {
                aParameter.s =  (System.Int16)aValue;
            }
            else if (aType == typeof(System.Int32))
            {
                aParameter.i =  (System.Int32)aValue;
            }
            else if (aType == typeof(System.Int64))
            {
                aParameter.j =  (System.Int64)aValue;
            }
            else if (aType == typeof(System.Single))
            {
                aParameter.f =  (System.Single)aValue;
            }
            else if (aType == typeof(System.Double))
            {
                aParameter.d =  (System.Double)aValue;
            }
            else if (aType == typeof(System.String))
            {
                aParameter.l =  AndroidJNI.NewStringUTF((System.String)aValue);
            }
            else
            {
                // Any other type must be a boxed IntPtr, or the unboxing cast throws
                // InvalidCastException.
                aParameter.l =  (System.IntPtr)aValue;
            }
            aParameters[i] = aParameter;
        }
        return aParameters;
	}

}
