/*
 * Holds a scale's name and host address, shown as "Name : Host" wherever the object is turned into
 * text.
 */
namespace NetworkTester
{
    public class ScaleInfo
    {
        public string Name { get; set; }
        public string Host { get; set; }

        public ScaleInfo(string Name, string Host)
        {
            this.Name = Name;
            this.Host = Host;
        }

        public override string ToString()
        {
            return Name + " : " + Host;
        }
    }
}
