// Stand-in for the ad, analytics and DLC SDK (namespace adsystem), which can't be had here: a plain
// replacement written from what AdSystemBridge calls. No ads, offers or points arrive by themselves
// and no server is reached. DLC files are looked for in the DLC folder on this machine
// (<DLC_FILES_PATH>/DLC/); a download reports an error. Replies are queued and handed to the
// bridge's callbacks by AdSystem.ExecuteCallbacks, as the SDK does.
using System;
using System.Collections.Generic;
using System.IO;

namespace adsystem
{
	public enum EMarket { GooglePlay, Amazon }
	public enum EDLCError { DLC_ERROR_NO_CONNECTION, DLC_ERROR_DOWNLOAD_TIMEOUT }
	public enum EDortarexInterstitialError { mDortarexInterstitialErrorOnImageLoad }
	public enum EDortarexInterstitialButton { Close, Install }
	public enum EDortarexInterstitialRemoveReason { Expired }

	public interface ICommunicator
	{
		void OnCommunicatorResponseReceiveFailed();
	}

	public interface IPoints { }

	public interface IOffers { }

	public interface IDLC
	{
		void OnDlcFileUpdateCanceled(int id);
		void OnDlcFileUpdateFailed(int id, EDLCError error);
		void OnDlcFileUpdateUpToDate(int id);
		void OnDlcIsFileUpToDate(int id, bool upToDate);
	}

	public interface IDortarexInterstitial { }

	public static class AdSystem
	{
		static readonly Queue<Action> callbacks = new Queue<Action>();
		/// <summary>Kept: the game told the SDK that it quits.</summary>
		public static bool QuitReported { get; private set; }

		public static void CreateAdSystemInstance(EMarket market, int flags)
		{
			QuitReported = false;
			callbacks.Clear();
		}

		internal static void Post(Action callback) { callbacks.Enqueue(callback); }

		/// <summary>Hands the queued replies to their listeners; returns how many ran.</summary>
		public static int ExecuteCallbacks()
		{
			int count = 0;
			while (callbacks.Count > 0)
			{
				callbacks.Dequeue()();
				count++;
			}
			return count;
		}

		public static void OnApplicationPause(bool paused) { }
		public static void OnApplicationQuit()
		{
			QuitReported = true;
			callbacks.Clear();
		}
	}

	public class Parameters
	{
		public enum EKey
		{
			COMMUNICATOR_APP_ID, COMMUNICATOR_SECRET_KEY, COMMUNICATOR_LANGUAGE,
			DLC_MIN_VERSION, DLC_MAX_VERSION, DLC_FILES_PATH,
			FLURRY_API_KEY, FLURRY_FLAGS, TAPJOY_SDK_KEY, TAPJOY_FLAGS,
			ADCOLONY_APP_ID, ADCOLONY_VIDEO_ZONE_ID, ADCOLONY_FLAGS,
			DORTAREXINTERSTITIALS_LANGUAGES
		}

		readonly Dictionary<EKey, object> values = new Dictionary<EKey, object>();
		public void Set(EKey key, string value) { values[key] = value; }
		public void Set(EKey key, int value) { values[key] = value; }
		public string Get(EKey key) { return values.TryGetValue(key, out object v) ? Convert.ToString(v) : ""; }
	}

	/// <summary>The link to the SDK's server: there is none, so no request is answered.</summary>
	public class Communicator
	{
		readonly ICommunicator listener;

		public Communicator(ICommunicator listener, Parameters parameters)
		{
			this.listener = listener;
		}

		public void Start() { AdSystem.Post(listener.OnCommunicatorResponseReceiveFailed); }
		public string GetDeviceID() { return Environment.MachineName; }
		public void SetLanguage(string language) { }
	}

	/// <summary>Points come only from the SDK's server, which is not there.</summary>
	public class Points
	{
		public Points(Communicator communicator, IPoints listener) { }
	}

	/// <summary>Offers come only from the SDK's server, which is not there.</summary>
	public class Offers
	{
		public Offers(Communicator communicator, IOffers listener) { }
	}

	public class Events
	{
		/// <summary>No analytics server receives the events.</summary>
		public Events(Communicator communicator, Parameters parameters) { }
		public void SendEvent(string key) { }
		public void SendEvent(int index, int count) { }
	}

	public class Advertisers
	{
		public Advertisers(Communicator communicator, Parameters parameters) { }
	}

	/// <summary>The SDK's own interstitial: none is ever loaded, so none is shown.</summary>
	public class DortarexInterstitial
	{
		public DortarexInterstitial(Communicator communicator, IDortarexInterstitial listener, Parameters parameters) { }
		public bool Show() { return false; }
		public bool ShowCustom() { return false; }
		public void HideCustom() { }
	}

	/// <summary>Downloadable content: files already in the DLC folder are up to date; a download
	/// fails, with no server to fetch from.</summary>
	public class DLC
	{
		readonly IDLC listener;
		readonly string folder;
		int nextId;

		public DLC(Communicator communicator, IDLC listener, Parameters parameters)
		{
			this.listener = listener;
			folder = Path.Combine(parameters.Get(Parameters.EKey.DLC_FILES_PATH), "DLC") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(folder);
		}

		public string GetPathToDlcFolder() { return folder; }
		public bool DlcFileExists(string name) { return File.Exists(Path.Combine(folder, name)); }

		public int DlcFileUpToDate(string name, string customName)
		{
			int id = ++nextId;
			bool exists = DlcFileExists(name) || DlcFileExists(customName);
			AdSystem.Post(() => listener.OnDlcIsFileUpToDate(id, exists));
			return id;
		}

		public int UpdateDlcFile(string name, bool force) { return UpdateDlcFile(name, name, force); }
		public int UpdateDlcFile(string name, string customName, bool force)
		{
			int id = ++nextId;
			if (!force && (DlcFileExists(name) || DlcFileExists(customName)))
				AdSystem.Post(() => listener.OnDlcFileUpdateUpToDate(id));
			else
				AdSystem.Post(() => listener.OnDlcFileUpdateFailed(id, EDLCError.DLC_ERROR_NO_CONNECTION));
			return id;
		}

		public void CancelDlcUpdate(int id) { AdSystem.Post(() => listener.OnDlcFileUpdateCanceled(id)); }
	}
}
