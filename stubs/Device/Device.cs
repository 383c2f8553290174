// Stand-in for the phone and the carrier SDK (channel, version, SIM, carrier, exit dialog, more
// games, complaint line). It answers from settings: environment variables read at first use,
// which tests may assign before starting.
using System;

public static class Device
{
    // env DEVICE_CHANNEL_ID: distribution channel; "0" is the development channel
    public static string ChannelId = Setting("DEVICE_CHANNEL_ID", "0");
    // env DEVICE_VERSION_NAME
    public static string VersionName = Setting("DEVICE_VERSION_NAME", "1.0.0");
    // env DEVICE_SIM: SIM serial number; empty without a SIM
    public static string SimSerial = Setting("DEVICE_SIM", "");
    // env DEVICE_IMSI; empty without a SIM
    public static string Imsi = Setting("DEVICE_IMSI", "");
    // env DEVICE_CARRIER (mobile|unicom|telecom); when unset, told from the IMSI
    public static string CarrierSetting = Setting("DEVICE_CARRIER", "");
    // env DEVICE_TELECOM_BUILD=1: the package built for China Telecom
    public static bool IsTelecomBuild = Setting("DEVICE_TELECOM_BUILD", "0") == "1";
    // env DEVICE_REVIEW_BUILD=1: the package built for the carrier store review
    public static bool IsReviewBuild = Setting("DEVICE_REVIEW_BUILD", "0") == "1";
    // env DEVICE_EXIT_CONFIRM=0: the player cancels the exit dialog
    public static bool ExitConfirmed = Setting("DEVICE_EXIT_CONFIRM", "1") == "1";
    // env DEVICE_MORE_GAMES_URL
    public static string MoreGamesUrl = Setting("DEVICE_MORE_GAMES_URL", "");
    // env DEVICE_COMPLAINT_TEL
    public static string ComplaintTel = Setting("DEVICE_COMPLAINT_TEL", "");

    /// <summary>
    /// The SIM's carrier: the setting, else the IMSI's mobile network code (MCC 460), else "".
    /// </summary>
    public static string Carrier
    {
        get
        {
            if (CarrierSetting.Length > 0)
            {
                return CarrierSetting;
            }
            if (Imsi.Length < 5 || !Imsi.StartsWith("460"))
            {
                return "";
            }
            switch (Imsi.Substring(3, 2))
            {
                case "00":
                case "02":
                case "04":
                case "07":
                    return "mobile";
                case "01":
                case "06":
                case "09":
                    return "unicom";
                case "03":
                case "05":
                case "11":
                    return "telecom";
                default:
                    return "";
            }
        }
    }

    /// <summary>Shows the carrier's exit dialog; true when the player confirms.</summary>
    public static bool ConfirmExit()
    {
        Log("exit dialog: " + (ExitConfirmed ? "confirmed" : "cancelled"));
        return ExitConfirmed;
    }

    public static void OpenMoreGames()
    {
        Log("more games " + MoreGamesUrl);
    }

    public static void CallComplaintLine()
    {
        Log("dial " + ComplaintTel);
    }

    private static void Log(string s)
    {
        UnityEngine.Debug.Log("device: " + s);
    }

    private static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }
}
