using System;

namespace Geotropolis
{
    /// <summary>
    /// The game server's base URL: the environment variable API_URL, else the local server.
    /// </summary>
    public class ApiConnection
    {
        private static ApiConnection instance;

        public static ApiConnection getInstance()
        {
            if (instance == null)
            {
                instance = new ApiConnection();
            }
            return instance;
        }

        public string getUrl()
        {
            return Environment.GetEnvironmentVariable("API_URL") ?? "http://localhost:8080";
        }
    }
}
