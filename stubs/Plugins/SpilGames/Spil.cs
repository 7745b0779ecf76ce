// Stand-in for the SpilGames SDK entry point (SpilGames.Unity.Spil, the publisher's SDK and
// server; not rebuilt here): Spil.Instance is the SDK object the game calls. See
// SpilUnityImplementationBase for what it does.
using SpilGames.Unity.Base.Implementations;

namespace SpilGames.Unity
{
    public static class Spil
    {
        static readonly SpilUnityImplementationBase s_Instance = new SpilUnityImplementationBase();

        public static SpilUnityImplementationBase Instance
        {
            get { return s_Instance; }
        }
    }
}
