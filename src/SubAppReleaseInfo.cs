/*
 * Reads author, release date and release id from "key:value" lines in a ConfigInfo's text data.
 */
using System;
using ObdaZa;


public class SubAppReleaseInfo : ConfigInfo
{
    public string authorname;
    public string releasedate;
    public string releaseid;

    /// <summary>
    /// A key with no value, such as "releaseid:", sets the field to an empty string, because the
    /// split then returns no pieces. The date is read from the key "releasedata:" and stored in
    /// releasedate.
    /// </summary>
    public override void handleText()
    {
        string content = this.data as string;
        if (string.IsNullOrEmpty(content))
        {
            return;
        }
        string[] lines = content.Split(new string[]{"\n","\r"}, StringSplitOptions.RemoveEmptyEntries);
        foreach (var line in lines)
        {
            if (line.IndexOf("authorname:") == 0)
            {
                string[] txt = line.Split(new string[]{"authorname:"}, StringSplitOptions.RemoveEmptyEntries);
                this.authorname = txt.Length > 0 ? txt[0] : string.Empty;
            }
            if (line.IndexOf("releasedata:") == 0)
            {
                string[] txt = line.Split(new string[]{"releasedata:"}, StringSplitOptions.RemoveEmptyEntries);
                this.releasedate = txt.Length > 0 ? txt[0] : string.Empty;
            }
            if (line.IndexOf("releaseid:") == 0)
            {
                string[] txt = line.Split(new string[]{"releaseid:"}, StringSplitOptions.RemoveEmptyEntries);
                this.releaseid = txt.Length > 0 ? txt[0] : string.Empty;
            }
        }
    }
}
