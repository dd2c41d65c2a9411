/*
 * Geographic position as latitude and longitude doubles.
 */
namespace TerminalService.Sdk.Models.Terminals
{
    public class LocationResponse
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
