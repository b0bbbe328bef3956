/*
 * Static pass-throughs to the platform ISaveLoadFile service: SaveFile returns the platform's
 * success flag, and LoadFile returns the file's text content.
 */
namespace Crowd.Alerting.Interface
{
    public class ISaveLoadFileShared
    {
        public static bool SaveFile(string filename, string fileContent)
        {
            return Xamarin.Forms.DependencyService.Get<ISaveLoadFile>().SaveFile(filename, fileContent);
        }
        public static string LoadFile(string filename)
        {
            return Xamarin.Forms.DependencyService.Get<ISaveLoadFile>().LoadFileContent(filename);
        }
    }
}
