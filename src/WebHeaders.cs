/*
 * Builds request headers that ask for JSON and carry a mobile Internet Explorer style User-Agent
 * containing the device's operating system and model.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WebHeaders {

    /// <summary>
    /// A static builder shared by every call. Its length is reset to zero after each string is
    /// produced.
    /// </summary>
    static StringBuilder builder;

    public WebHeaders()
    {
    }

    public static string getUserAgent()
    {
        // Initial capacity is 256 characters with a maximum of 8192; appending beyond the maximum
        // throws ArgumentOutOfRangeException.
        builder = new StringBuilder(256, 8192);
        builder = new StringBuilder(256, 8192);
        string deviceModel = SystemInfo.deviceModel;
        string compatability = "compatible";
        string os = SystemInfo.operatingSystem;

        // The result reads "Mozilla/5.0 (compatible; MSIE 10.0; <os>; Trident/6.0; IEMobile/10.0;
        // ARM; Touch; <model> )".
        builder.Append("Mozilla/5.0 (");
        builder.Append(compatability);
        builder.Append("; MSIE 10.0; ");
        builder.Append(os);
        builder.Append("; Trident/6.0; IEMobile/10.0; ARM; Touch; " + deviceModel + " )");
        string ret = builder.ToString();
        builder.Length = 0;
        return ret;
    }

    public static Dictionary<string, string> getHeaders()
    {
        var headers = new Dictionary<string, string>();
        {
            headers.Add("Accept", "application/json");
            // The User-Agent is rebuilt on every call rather than stored.
            headers.Add("User-Agent", getUserAgent());
        }
        return headers;
    }
}
