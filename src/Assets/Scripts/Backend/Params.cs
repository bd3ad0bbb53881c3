using System;
using System.Collections.Generic;
using AlreDex.Model;
using AlreDex.Utils;
using UnityEngine;

/// <summary>
/// Represents the additional information of the user.
/// </summary>
[Serializable]
public class AdditionalInformation
{
	public bool customerConsent = true;	//Agreement of Terms
	public string birthday;	//Convert to number. YYYYMM format.
	public string gender;
	public float height;
	public float weight;
	public float sleepAmount;	//sleep (0, 1, 2, 3)
	public float stressCheck;	//stress (Not very Stressed, Slightly Stressed, Stressed)
	public float mood;	//mood (Amazing, OK, Sad, Terrible)
	public float exercise;	//exercise (0, 1, 2, 3)
	public float dietFruitVeggies;	//fruit-veggies (0, 1, 2)
	public float dietSodium;	//sodium (0, 1, 2, 3)
	public float dietSweets;	//sweets (0, 1, 2, 3)
	public float dietAlcohol;	//alcohol (0? 1, 2, 3)
	public float smoking;	//smoking (0, 1, 2, 3)
	public List<float> familyHistory;	//same structure as medicalHistory
	public List<float> medicalHistory;	//[yourSelf, father, mother, brother, sister, other], value: 0-false, 1-true
	public string reportLanguage;

}

/// <summary>
/// Represents the register request.
/// </summary>
[Serializable]
public class RegisterParam : BaseParam
{
	public string account;
	public string pwd;	//md5 encryption. 32-bit hexadecimal with lowercase letters
	public string lastName;
	public string firstName;
	public string kit;	//Kit ID
	public string product = Singleton<SystemConfigManager>.I.currentConfiguration.productCode;
	public AdditionalInformation property = new AdditionalInformation();
	public ContactInformation contact = new ContactInformation();
	public string sender = "android";	//Default: "android"
}

/// <summary>
/// Represents the request system config.
/// i.e. boot endpoint.
/// </summary>
[Serializable]
public class RequestSystemConfigParam : BaseParam
{
	public string bundleId = Application.identifier;
	public string uid = User.I.uid;

	public string operatingSystem = SystemInfo.operatingSystem;
	public string deviceType = SystemInfo.deviceType.ToString() ;
	public string appVersion =	Application.version;
	public string deviceModel = SystemInfo.deviceModel;
	public string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
	public string processorType = SystemInfo.processorType;
	public int processorCount = SystemInfo.processorCount;
	public int processorFrequency = SystemInfo.processorFrequency;
	public int systemMemorySize = SystemInfo.systemMemorySize;

	public long timeZoneOffsetSeconds = (long)TimeZone.CurrentTimeZone.GetUtcOffset (DateTime.Now).TotalSeconds;
	public string ipAddress = Network.player.ipAddress;
	public string username = User.I.username;
	public string platform = "Android";

}

/// <summary>
/// Represent the one signal config.
/// </summary>
[Serializable]
public class OneSignalConfig
{
	public string appId;
}

/// <summary>
/// Represents the validic config.
/// </summary>
[Serializable]
public class ValidicConfig
{
	public string organizationId;
	public string organizationAccessToken;
}

/// <summary>
/// Represents the check front config.
/// </summary>
[Serializable]
public class CheckFrontConfig
{
	public string apiKey;
	public string apiSecretKey;
	public string bookingItemSku;
	public string apiEndpoint;
}

/// <summary>
/// Represents the config returned by server.
/// </summary>
[Serializable]
public class ThirdPartyConfig
{
	public CheckFrontConfig checkFront;
	public ValidicConfig validic;
	public OneSignalConfig oneSignal;
	public IntercomConfig intercom;

	public ThirdPartyConfig()
	{
		checkFront = new CheckFrontConfig();
		validic = new ValidicConfig();
		oneSignal = new OneSignalConfig();
		intercom = new IntercomConfig();
	}
}

/// <summary>
/// Represents the Intercom config.
/// </summary>
[Serializable]
public class IntercomConfig
{
	public string androidKey;
	public string iosKey;
	public string appId;
}

/// <summary>
/// The app version info.
/// </summary>
[Serializable]
public class AppVersionInfo
{
	public string version;
	public string assetBundlesUrl;
	public int assetBundleVersion;
	public bool forceUpdate;
}

[Serializable]
public class SystemConfig
{
	public string productCode;
	public string supportEmail;
	public string updateLink;
	public AppVersionInfo latestReleasedAppVersion;
	public AppVersionInfo currentAppVersion;
	//Check front
	public ThirdPartyConfig thirdPartyConfig;
	//Mixpanel token
	public string MixPanelToken;
	//Custom validation
	public float AppMinWeight;
	public float AppMaxWeight;
	public float AppMinHeight;
	public float AppMaxHeight;
	public float AppMinWaistCircumference;
	public float AppMaxWaistCircumference;

	private SystemConfig()
	{
		thirdPartyConfig = new ThirdPartyConfig ();
	}
}

/// <summary>
/// Set food log as read.
/// </summary>
[Serializable]
public class SetFoodlogReadParam : BaseParam
{
	public int id;	//Related Foodlog id
	public string action = "read";	//Default: read
}

/// <summary>
/// Submit Food log.
/// </summary>
[Serializable]
class SubmitFoodLogParam : FoodLogParam
{
	public string foodTitle;
}

/// <summary>
/// Submit food log comment.
/// </summary>
[Serializable]
public class SubmitFoodlogCommentParam : FoodLogParam
{
	public string comment;
}

/// <summary>
/// Submit health data param.
/// </summary>
[Serializable]
public class SubmitHealthDataParam : BaseParam
{
	//Collect the health data
	public string histData;	//The name of data
	public float data;	//The amount of data

	//health score will be returned when type is healthScore
	public string type;
	public bool updateScore;	//Note, score is from getProfileTodaydata api, score is first day today is -2

	public string username = User.I.username;
}

/// <summary>
/// Upload user profile pic.
/// </summary>
public class UploadUserProfilePicParam : BaseParam
{

}

/// <summary>
/// The user's health data.
/// Including steps, weight and calories consumed.
/// </summary>
public class UserHealthData
{
	public int entitleLuckyDrawScore = 10000;
	public int dailySuggestedHScore = 1000;
	public int hScoreMonth = 3425;
	public long lastUpdatedTime;
	public int hScoreToday = -1;
	public int stepsToday = -1;
	public float weightToday = -1f;
	public int caloriesConsumedToday = 1500;
	public float [] stepHistoryDates = new float[0];
	public int [] stepHistorValues = new int[0];
	public float [] healthScoreHistoryDates = new float[0];
	public int [] healthScoreHistoryValues = new int[0];
	public float [] weightHistoryDates = new float[0];
	public float [] weightHistoryValues = new float[0];
	//Lesson progress
	public int [] lessonProgress;
	public int [] lessonUnlockProgress;
}

/// <summary>
/// Represent the request param of user profile.
/// </summary>
[Serializable]
class UserProfileParam : BaseParam
{

}

/// <summary>
/// Change user's password.
/// This request should not come with the username.
/// </summary>
[Serializable]
class UserChangePasswordParam : UserProfileParam
{
	public string account;
	public string oldPwd;
	public string newPwd;
	public string product;
}

/// <summary>
/// Update user's profile image.
/// </summary>
[Serializable]
class UserProfileUpdateProfileImageParam : UserProfileParam
{
	public byte[] profileImage;
}

/// <summary>
/// Update user nick name.
/// </summary>
[Serializable]
class UserProfileUpdateNickNameParam : UserProfileParam
{
	public string nickName;
}

/// <summary>
/// Update the user profile goal data.
/// </summary>
[Serializable]
class UserProfileUpdateGoalDataParam : UserProfileParam
{
	public string goalData;
	public string extraData;
}


/// <summary>
/// Update user device token.
/// </summary>
[Serializable]
class UserProfileUpdateDeviceTokenParam : UserProfileParam
{
	public string deviceToken;
}

/// <summary>
/// Remove user device token.
/// </summary>
[Serializable]
class UserProfileRemoveDeviceTokenParam : UserProfileParam
{
	public string deviceToken;
	public string action = "disable-device-token";
}

/// <summary>
/// Represent the persisted user goal.
/// </summary>
[Serializable]
public class UserProfileGoalParam
{
	public int age;
	public string gender;
	public float height;
	/// <summary>
	/// The height unit: ft/cm.
	/// </summary>
	public string heightUnit;
	public float weight;
	/// <summary>
	/// The weight unit: kg/lb.
	/// </summary>
	public string weightUnit;
	/// <summary>
	/// The daily goal steps.
	/// </summary>
	public int goalSteps;
	public int reachWeek;
	public float goalWeight;
	public string goalWeightUnit;
	public float startWeight;
	public float reachGoalWeight;
	public bool goalIsLoseWeight;
	public int reachGoalCalories;
	public string reachGoalWeightUnit;
	public int goalHealthPoints;
	public JSONObject extraData;

}

/// <summary>
/// Update the user profile to leaderboard status.
/// </summary>
[Serializable]
class UserProfileUpdateLeaderboardStatusParam : UserProfileParam
{
	/// <summary>
	/// Whether to participate the leaderboard.
	/// 1-true
	/// 0-false
	/// </summary>
	public int isParticipate;
}

/// <summary>
/// The AB metadat as configured in the server.
/// </summary>
[Serializable]
public class AssetBundleMetaData
{
	public string key;
	public string url;
	public int version;
}
