using System;

namespace BraraRo.IV.Common
{
    /// <summary>
    /// Pieces of a resource Uri: a new file name and the query "format=es&amp;type=..." naming the
    /// stored format and the resource type.
    /// </summary>
    public static class UriParts
    {
        public static string format = "format=";
        public static string esfileFormat = "es&";
        public static string type = "type=";
        public static string animationType = "animation";
        public static string materialType = "material";
        public static string meshType = "mesh";
        public static string sceneType = "scene";
        public static string textureType = "texture";
        public static string templateType = "template";

        public static string ReturnGuid()
        {
            return Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// File extensions of the stored resource kinds, dot included.
    /// </summary>
    public static class FileExtension
    {
        public static string sanimation = ".sanimation";
        public static string smaterial = ".smaterial";
        public static string smesh = ".smesh";
        public static string sscene = ".sscene";
        public static string stexture = ".stexture";
        public static string sanimationtemplate = ".sanimationtemplate";
        public static string sobjecttemplate = ".sobjecttemplate";
        public static string sprojcettemplate = ".sprojcettemplate";
        public static string sscenetemplate = ".sscenetemplate";
        public static string stimelinetemplate = ".stimelinetemplate";
    }
}
