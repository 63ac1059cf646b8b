/*
 * Pairs the strings ToolName and ToolGif as plain settable properties.
 */
namespace GARLALIO.Models
{
    public class Tools
    {
        public string ToolGif { get; set; }
        public string ToolName { get; set; }
    }
}
