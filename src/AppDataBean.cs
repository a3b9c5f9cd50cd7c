/*
 * Holds a URL and a packet id, both starting as empty strings.
 */
using System;

public class AppDataBean
{
    public AppDataBean()
    {
        Url = String.Empty;
        Packetid = String.Empty;
    }

    public string Url { get; set; }

    public string Packetid { get; set; }
}
