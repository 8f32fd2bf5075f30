namespace AlreNor.Services.CustomUserData
{
    // A named part of the saved user data; get it through UserDataSaver.AddModule.
    public abstract class SaveModule
    {
        internal string Name { get; set; }

        protected int GetInt(string key, int def)
        {
            return UserDataSaver.Read(UserDataSaver.Section(Name), key, def);
        }

        protected void SetInt(string key, int value)
        {
            UserDataSaver.Section(Name).Add(key, value);
        }
    }
}
