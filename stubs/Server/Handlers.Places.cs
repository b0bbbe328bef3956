// Stand-in for the app's backend server: handlers for the user's zones and for geocoding on the server (address
// search, places predictions and place details, as the Google geocoding/places answers look) from the seed gazetteer.
namespace Crowd.Alerting.Server;

public static partial class Handlers
{
    static object PlaceComponents(PlaceSeed p)
    {
        var list = new List<object>();
        void add(string v, string shortName, params string[] types) { if (!string.IsNullOrEmpty(v)) list.Add(new { long_name = v, short_name = shortName ?? v, types }); }
        add(p.SubThoroughfare, null, "street_number");
        add(p.Thoroughfare, null, "route");
        add(p.Locality, null, "locality", "political");
        add(p.Locality, null, "administrative_area_level_3", "political");
        add(p.SubAdminArea, p.SubAdminArea, "administrative_area_level_2", "political");
        add(p.AdminArea, null, "administrative_area_level_1", "political");
        add(p.CountryName, p.CountryCode, "country", "political");
        add(p.PostalCode, null, "postal_code");
        return list;
    }

    static void Places(Dictionary<string, Handler> d)
    {
        d["GetUserArea"] = c => c.User == null ? NotLogged() : c.S.Zones.Where(z => z.IDUser == c.User.ID).ToList();
        d["InsertNewArea"] = c =>
        {
            if (c.User == null) return NotLogged();
            var name = (c.Str("areaName") ?? "").Trim();
            var lat = c.Dbl("lat"); var lon = c.Dbl("lon");
            if (name.Length == 0) return Fail("NAME_EMPTY", false);
            if (lat == null || lon == null || (lat == 0 && lon == 0)) return Fail("NO_POSITION", false);
            var max = int.TryParse(c.S.Param("MAX_USER_ZONES"), out var m) ? m : 5;
            if (c.S.Zones.Count(z => z.IDUser == c.User.ID) >= max) return Fail("MAX_ZONES_REACHED", false);
            c.S.Zones.Add(new ZoneRec { IDUser = c.User.ID, Area = name, Address = c.Str("address"), Latitude = lat.Value, Longitude = lon.Value });
            return true;
        };
        d["DeleteZone"] = c =>
        {
            if (c.User == null) return NotLogged();
            var n = c.S.Zones.RemoveAll(z => z.IDUser == c.User.ID && string.Equals(z.ID, c.Str("idZone"), StringComparison.OrdinalIgnoreCase));
            return n > 0 ? true : Fail("ZONE_NOT_FOUND", false);
        };
        d["GetCoordinateFromAddressZone"] = c => c.S.SearchPlaces(c.Str("address")).Take(5)
            .Select(p => $"{p.Type}|{p.Label}|{Inv(p.Latitude)}|{Inv(p.Longitude)}").ToList();

        d["GetPlacesPredictions"] =
            c =>
            {
                var input = c.Str("input") ?? c.Str("text") ?? "";
                var cc = c.Str("countryCode");
                var found = c.S.SearchPlaces(input).Where(p => string.IsNullOrEmpty(cc) || string.Equals(p.CountryCode, cc, StringComparison.OrdinalIgnoreCase)).Take(5).ToList();
                return new
                {
                    predictions = found.Select(p =>
                    {
                        var desc = p.Label;
                        var terms = new List<object>();
                        int off = 0;
                        foreach (var t in desc.Split(", "))
                        {
                            terms.Add(new { offset = off, value = t });
                            off += t.Length + 2;
                        }
                        var first = input.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "";
                        var at = first.Length > 0 ? desc.IndexOf(first, StringComparison.OrdinalIgnoreCase) : -1;
                        return new
                        {
                            id = p.PlaceId, description = desc, place_id = p.PlaceId, reference = p.PlaceId, terms,
                            matched_substrings = at >= 0 ? new List<object> { new { length = first.Length, offset = at } } : new List<object>(),
                            types = p.Type == "ROOFTOP" ? new List<string> { "street_address", "geocode" } : new List<string> { "locality", "political", "geocode" }
                        };
                    }).ToList(),
                    status = found.Count > 0 ? "OK" : "ZERO_RESULTS"
                };
            };
        d["GetPlaceDetails"] = c =>
        {
            var p = c.S.Places.FirstOrDefault(x => x.PlaceId == (c.Str("placeId") ?? c.Str("id")));
            if (p == null) return new { result = (object)null, status = "NOT_FOUND" };
            return new
            {
                result = new
                {
                    address_components = PlaceComponents(p), adr_address = p.FormattedAddress, formatted_address = p.FormattedAddress,
                    geometry = new { location = new { lat = p.Latitude, lng = p.Longitude } }, place_id = p.PlaceId, name = p.Name ?? p.Locality
                },
                status = "OK"
            };
        };
    }
}
