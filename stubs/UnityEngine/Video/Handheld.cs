// Stand-in for UnityEngine.Handheld's full-screen movie player (the Unity engine is not rebuilt
// here). Nothing is shown: PlayFullScreenMovie plays "instantly" and returns. As on a device, a
// relative path names a file under Application.streamingAssetsPath and a rooted path or file:// URL
// names that file; it answers true when the file is there and false when it is missing (an
// http(s) URL is not fetched: false). The last movie asked for is recorded.
using System;
using System.IO;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public static class Handheld
    {
        /// <summary>Stand-in record: the path given to the last PlayFullScreenMovie call.</summary>
        public static string LastMoviePath { get; private set; }

        /// <summary>Stand-in record: how many movies were played (found and "shown").</summary>
        public static int MoviesPlayed { get; private set; }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            LastMoviePath = path;
            string file = MovieFile(path);
            bool found = file != null && File.Exists(file);
            if (found)
            {
                MoviesPlayed++;
                Debug.Log("Handheld.PlayFullScreenMovie: played " + file);
            }
            else
            {
                Debug.LogWarning("Handheld.PlayFullScreenMovie: no movie at " + (file ?? path));
            }
            return found;
        }

        static string MovieFile(string path)
        {
            if (string.IsNullOrEmpty(path)) { return null; }
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { return new Uri(path).LocalPath; }
            if (path.Contains("://")) { return null; }
            return Path.IsPathRooted(path) ? path : Path.Combine(Application.streamingAssetsPath, path);
        }
    }
}
