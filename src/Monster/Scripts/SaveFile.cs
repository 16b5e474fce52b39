/*
 * Holds the player's locale, account fields and last unlocked level. It is stored either through
 * ISerializable, keyed by field name with the locale as its name, or through PlayerPrefs with the
 * locale as an int. LastUnlockedLevel never drops below 1.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class SaveFile : ISerializable {
	public Locale Locale;
	public string UserEmail;
	public string UserKey;
	public uint UserId;
	private ushort lastUnlockedLevel;

	public SaveFile() {
		LastUnlockedLevel = 1;
	}
	
	public SaveFile(string userEmail, string userKey, uint userId,ushort lastUnlockedLevel, Locale locale)
	{
		UserEmail = userEmail;
		UserKey = userKey;
		UserId = userId;
		LastUnlockedLevel = lastUnlockedLevel;
		this.Locale = locale;
	}
	
	public SaveFile(SerializationInfo info, StreamingContext ctxt) {
		UserEmail = (string)info.GetValue("UserEmail", typeof(string));
		UserKey = (string)info.GetValue("UserKey", typeof(string));
		UserId = (uint)info.GetValue("UserId", typeof(uint));
		// The locale is parsed from its name, ignoring case; an unknown name makes Enum.Parse
		// throw.
		Locale = (Locale)Enum.Parse(typeof(Locale),(string)info.GetValue("Locale", typeof(string)),true);
		LastUnlockedLevel = (ushort)info.GetValue("LastUnlockedLevel", typeof(ushort));
	}

	public ushort LastUnlockedLevel {
		get {
			return lastUnlockedLevel;
		}
		set {
			// Only the lower bound is enforced here, e.g. 0 becomes 1; the upper cap to
			// MainData.LevelsCount is applied by LoadFromPrefs.
			if(value<1) value = 1;
				lastUnlockedLevel = value;
		}
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
		info.AddValue("UserEmail", UserEmail);
		info.AddValue("UserId", UserId);
		info.AddValue("UserKey", UserKey);
		info.AddValue("Locale", Locale.ToString());
		info.AddValue("LastUnlockedLevel", LastUnlockedLevel);
	}
	
	public void LoadFromPrefs() {
		UserEmail = PlayerPrefs.GetString("UserEmail");
		UserKey = PlayerPrefs.GetString("UserKey");
		// UserId goes through int casts both ways, so values above int.MaxValue come back intact
		// in an unchecked context.
		UserId = (uint)PlayerPrefs.GetInt("UserId");
		Locale = (Locale)PlayerPrefs.GetInt("Locale");
		// A missing key reads as 0, which the setter raises to 1.
		LastUnlockedLevel = (ushort)PlayerPrefs.GetInt("LastUnlockedLevel");
		if(this.LastUnlockedLevel > MainData.LevelsCount) LastUnlockedLevel = MainData.LevelsCount;
	}
	
	public void SaveToPrefs() {
		PlayerPrefs.SetString("UserEmail", UserEmail);
		PlayerPrefs.SetString("UserKey", UserKey);
		PlayerPrefs.SetInt("UserId", (int)UserId);
		PlayerPrefs.SetInt("Locale", (int)Locale);
		PlayerPrefs.SetInt("LastUnlockedLevel", LastUnlockedLevel);
	}
}
