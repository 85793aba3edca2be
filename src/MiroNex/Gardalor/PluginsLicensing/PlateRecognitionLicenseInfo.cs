/*
 * License info that adds a plate recognition license type.
 */
namespace Gardalor.PluginsLicensing
{
    public class PlateRecognitionLicenseInfo : LicenseInfo
    {
        public PlateRecognitionLicenseType LicenseType { get; set; }

        /// <summary>
        /// Does nothing beyond running the parameterless base constructor.
        /// </summary>
        public PlateRecognitionLicenseInfo() : base()
        {
        }
    }
}
