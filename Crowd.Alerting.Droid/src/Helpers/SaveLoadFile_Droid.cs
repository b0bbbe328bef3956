/*
 * Saves and reads text files by name in the app's MyDocuments folder. Both methods swallow every
 * exception, so callers only ever see false or an empty string.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Crowd.Alerting.Droid.Helpers;
using Crowd.Alerting.Helpers;

[assembly: Dependency(typeof(Crowd.Alerting.Droid.Helpers.SaveLoadFile_Droid))]
namespace Crowd.Alerting.Droid.Helpers
{
    public class SaveLoadFile_Droid : Crowd.Alerting.Interface.ISaveLoadFile
    {
        public bool SaveFile(string filename, string fileContent)
        {
            bool result = false;
            try
            {
                // Overwrites any existing file of that name. If filename is an absolute path,
                // Path.Combine returns it alone and the folder is ignored.
                File.WriteAllText(Path.Combine(
                                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), filename), fileContent);
                result = true;

            }
            catch (Exception ex)
            {
            }

            return result;
        }

        public string LoadFileContent(string filename)
        {
            try
            {

                return File.ReadAllText(
                    System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), filename));
            }
            catch
            {
                // A missing file, an unreadable one and an empty one all come back as "", so
                // callers can't tell them apart.
                return string.Empty;
            }
        }
    }
}
