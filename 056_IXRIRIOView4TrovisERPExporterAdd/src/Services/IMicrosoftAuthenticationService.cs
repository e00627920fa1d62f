using Microsoft.Datasync.Client;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Represents a service that provides authentication against Microsoft AD by using graph api.
    /// </summary>
    public interface IMicrosoftAuthenticationService
    {
        /// <summary>
        /// Begins authentication against Azure Active Directory asynchronously
        /// </summary>
        Task AuthenticateAsync();

        /// <summary>
        /// Gets authentication token
        /// </summary>
        /// <returns>Authentication token</returns>
        Task<AuthenticationToken> GetAuthenticationToken();

        /// <summary>
        /// Gets profile picture in BitmapImage format.
        /// </summary>
        /// <returns>Profile picture in BitmapImage format.</returns>
        Task<BitmapImage> GetProfilePictureAsync();

        /// <summary>
        /// Logs out of user.
        /// </summary>
        Task LogOutAsync();
    }
}
