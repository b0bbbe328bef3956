/*
 * Declares set, get and remove of string values by key under an optional account name.
 */
namespace Crowd.Alerting.Interface
{
    public interface IKeychain
    {
        void Set(string key, string value, string nameAccount = "Keychain");

        string Get(string key, string nameAccount = "Keychain");

        void Remove(string key, string nameAccount = "Keychain");
    }
}
