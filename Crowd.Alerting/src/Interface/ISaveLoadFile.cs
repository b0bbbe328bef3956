/*
 * Declares saving string content to a named file and loading it back.
 */
namespace Crowd.Alerting.Interface
{
    public interface ISaveLoadFile
    {
        bool SaveFile(string filename, string fileContent);

        string LoadFileContent(string filename);
    }
}
