/*
 * Refit interface with five parameterless GET calls for beer metadata lists under /Metadata/Beer,
 * each returning the raw HTTP response for the caller to parse.
 */
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValsaNo.Services
{
    /// <summary>
    /// Interface for the ZENVARIX API Beer Style service
    /// </summary>
    public interface IBeerMetadataService
    {
        [Get("/Metadata/Beer/Styles")]
        Task<HttpResponseMessage> GetStyles();

        [Get("/Metadata/Beer/SRMColors")]
        Task<HttpResponseMessage> GetColors();

        [Get("/Metadata/Beer/Packages")]
        Task<HttpResponseMessage> GetPackages();

        [Get("/Metadata/Beer/Origins")]
        Task<HttpResponseMessage> GetOrigins();

        [Get("/Metadata/Beer/Glasses")]
        Task<HttpResponseMessage> GetGlasses();
    }
}
