// Stand-in for the reverse-geocoding map service: the nearest place of a small table, in the service's XML form.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Server
{
    public static class Geocoder
    {
        private static readonly (double Lat, double Lon, string Street, string Area, string City, string Province)[] Places =
        {
            (39.9289, 116.3883, "Wangfujing Street", "Dongcheng", "Beijing", "Beijing"),
            (39.9593, 116.2981, "Zhongguancun Street", "Haidian", "Beijing", "Beijing"),
            (31.2317, 121.4846, "Nanjing East Road", "Huangpu", "Shanghai", "Shanghai"),
            (23.1248, 113.3612, "Tianhe Road", "Tianhe", "Guangzhou", "Guangdong")
        };

        public static string Answer(string latlng)
        {
            double[] at = latlng.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            // The nearest of the four fixed places by squared degree difference is returned
            // however far away the point is, unlike Google's service, which resolves the given
            // coordinates and answers ZERO_RESULTS where it finds nothing.
            var p = Places.OrderBy(q => Math.Pow(q.Lat - at[0], 2) + Math.Pow(q.Lon - at[1], 2)).First();
            (string Long, string Short, string Type)[] parts =
            {
                (p.Street, p.Street, "route"), (p.Area, p.Area, "sublocality"), (p.City, p.City, "locality"),
                (p.Province, p.Province, "administrative_area_level_1"), ("China", "CN", "country")
            };
            var root = new XElement("GeocodeResponse", new XElement("status", "OK"), Result("street_address", parts, 0));
            for (int i = 0; i < parts.Length; i++)
            {
                root.Add(Result(parts[i].Type, parts, i));
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + root;
        }

        private static XElement Result(string type, (string Long, string Short, string Type)[] parts, int from)
        {
            var used = parts.Skip(from);
            return new XElement("result", Types(type), new XElement("formatted_address", string.Join(", ", used.Select(c => c.Long))),
                used.Select(c => new XElement("address_component",
                    new XElement("long_name", c.Long), new XElement("short_name", c.Short), Types(c.Type))));
        }

        private static XElement[] Types(string type)
        {
            return type == "route" || type == "street_address"
                ? new[] { new XElement("type", type) }
                : new[] { new XElement("type", type), new XElement("type", "political") };
        }
    }
}
