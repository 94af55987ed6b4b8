/*
 * Holds fixed application identity values and limits that are set once in the constructor. Only
 * NumSources can be changed afterwards; the other properties are get-only auto-properties with no
 * setter.
 */
namespace Models
{
    public class AppConfig
    {
        public AppConfig()
        {
            Version = 1.6;
            Build = "200205";
            ServerModel = "CalneVel Sample-R";

            NumSources = 8;

            //expiration date
            ExpirationDate = new System.DateTime(2118, 7, 15);

            //demo version
            DemoVersion = false;
        }

        public double Version { get; }
        public string Build { get; }
        public string ServerModel { get; }
        public int NumSources { get; set; }
        public System.DateTime ExpirationDate { get; }
        public bool DemoVersion { get; }
        public string ConString { get; }
    }
}
