namespace AlreNor.Services.MetaGame
{
    public static class HubEnum
    {
        // Indexes of the hub's pages, in the order of its page list.
        public enum Pages
        {
            LOGIN = 0,
            PLAY_TYPE = 1,
        }
    }
}
