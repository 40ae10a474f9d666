/*
 * Plain data holder for an IP geolocation result: status code and message, address, country,
 * region, city, zip code, coordinates and time zone. Every value, numbers included, is kept as a
 * string.
 */
using Eco.Core.Serialization;
using Newtonsoft.Json;

namespace Eco.Welbeto.PlayerManager.Entities
{
    public class IPLocation
    {
        public string StatusCode { get; set; }

        public string StatusMessage { get; set; }

        public string IPAddress { get; set; }

        public string CountryName { get; set; }

        public string CountryCode { get; set; }

        public string CityName { get; set; }

        public string RegionName { get; set; }

        public string ZipCode { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string TimeZone { get; set; }
    }
}
