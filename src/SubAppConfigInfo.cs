/*
 * Parses the text that a ConfigInfo has loaded into data as "key:value" lines. It fills in the app
 * name, the version, the size text and the preview image list.
 */
using ObdaZa;

public class SubAppConfigInfo : ConfigInfo
{
    public string[] previewImageUrls;

    /// <summary>
    /// If data is not a string or is empty, every field is left unchanged. Each line is checked
    /// against every key, and later lines win; appsize and android_size both write sizeinfo, so
    /// whichever appears last is kept.
    /// </summary>
    public override void handleText()
    {
        string content = this.data as string;
        if (string.IsNullOrEmpty(content))
        {
            return;
        }
        string[] lines = content.Split(new string[]{"\n","\r"}, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var line in lines)
        {
            if (line.IndexOf("appname:") == 0)
            {
                string[] txt = line.Split(new string[]{"appname:"}, System.StringSplitOptions.RemoveEmptyEntries);
                this.appname = txt[0];
            }
            if (line.IndexOf("appver:") == 0)
            {
                string[] txt = line.Split(new string[]{"appver:"}, System.StringSplitOptions.RemoveEmptyEntries);
                this.Version = txt[0];
            }
            if (line.IndexOf("appsize:") == 0)
            {
                string[] txt = line.Split(new string[]{"appsize:"}, System.StringSplitOptions.RemoveEmptyEntries);
                this.sizeinfo = txt[0];
            }
            if (line.IndexOf("android_size:") == 0)
            {
                string[] txt = line.Split(new string[]{"android_size:"}, System.StringSplitOptions.RemoveEmptyEntries);
                this.sizeinfo = txt[0];
            }

            if (line.IndexOf("preview_imageurls:") == 0)
            {
                string[] txt = line.Split(new string[]{"preview_imageurls:"}, System.StringSplitOptions.RemoveEmptyEntries);
                string ret = txt[0];
                // Values are separated by ';', so "a.png;b.png" gives two URLs, and a trailing ';'
                // leaves an empty last entry.
                previewImageUrls = ret.Split(new char[]{';'});
            }
        }
    }
}
