/*
 * Describes one found account: its name, a context taken from the constructor's type argument, and
 * its position in the result list.
 */
namespace DesktopApp.Install.CA.Common.Structs
{
    public struct UserInfoStruct
    {
        public UserInfoStruct(string username, string type, int index)
        {
            Username = username;
            Context = type;
            Index = index;
        }

        public string Username { get; set; }
        public string Context { get; set; }
        public int Index { get; set; }
    }
}
