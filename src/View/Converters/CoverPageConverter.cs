/*
 * Produces the image for an object's cover page from a two-value binding: the cover bytes and the
 * object itself. Non-empty bytes are decoded into a bitmap. Missing bytes on an IPreviewObject
 * start a background load through the ICoverPageManager supplied by DataContextBindingProxy, and
 * the default image is shown meanwhile. Empty or undecodable bytes select an "unavailable" image.
 * Default and unavailable images are looked up in ImagesDictionary under keys built from the
 * object's type.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.ViewModel.Interfaces;
using Workstation.View.Utils;
using Common.Logging;
using System.Threading.Tasks;

namespace Workstation.View.Converters
{
    /// <summary>
    /// Converts an object's cover image of type byte[] to a BitmapImage for the WPF ImageBox.
    /// <para>
    /// Or, tries to return a default image based on the passed object.
    /// </para>
    /// </summary>
    public class CoverPageConverter : IMultiValueConverter
    {
        static ILog _logger = LogManager.GetLogger(typeof(CoverPageConverter).FullName);

        /// <summary>
        /// Set only through DataContextBindingProxy. It must be set before any conversion that
        /// needs to request a cover page, or Convert throws.
        /// </summary>
        private ICoverPageManager _coverPageLoader { get; set; }

        public ResourceDictionary ImagesDictionary { get; set; }

        public BindingProxy DataContextBindingProxy
        {
            // Throws when the proxy is null or its Data is not an ICoverPageManager, so an XAML
            // binding error surfaces at construction time rather than later.
            set
            {
                if (value != null)
                {
                    object currentValue = value.Data;

                    if (currentValue is ICoverPageManager)
                    {
                        _coverPageLoader = currentValue as ICoverPageManager;

                        return;
                    }
                }

                throw new ArgumentException("Should set the binding proxy!");
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other number of bound values gives UnsetValue.
            if (values.Length == 2)
            {
                var coverPageBytes = values[0] as byte[];
                var rsdObject = values[1];

                string objectType = rsdObject?.GetType().Name;

                string folderOrDossier = "";

                if (rsdObject is RestLibraryShortcut)
                {
                    // A non-dossier shortcut adds "RSD" to the key. For example, a non-dossier
                    // RestLibraryShortcut looks up "RestLibraryShortcutRSDDefaultCoverPage".
                    folderOrDossier = (rsdObject as RestLibraryShortcut).IsDossier ? "" : "RSD";
                }
                if (rsdObject is RestDataset)
                {
                    // treat the Document and Dataset as the same type to get the cover image
                    objectType = (rsdObject as RestDataset).WorkstationObjectType.ToString();
                }
                var defaultImageString = string.Format("{0}{1}DefaultCoverPage", objectType, folderOrDossier);

                if (coverPageBytes != null)
                {
                    if (coverPageBytes.Length != 0)
                    {
                        try
                        {
                            return BitmapImageHelpers.ConvertByteToImage(coverPageBytes);
                        }
                        catch (Exception ex)
                        {
                            // Display unavailable icon if cover page was invalid
                            _logger.Debug("Try to display the cover page but failed because of invalid data.", ex);
                            // On a decode failure the key switches to the unavailable image, and
                            // the object's CoverPage is replaced with an empty array. Later
                            // conversions of this object then take the empty-bytes path instead of
                            // decoding again.
                            defaultImageString = string.Format("{0}{1}UnavailableCoverPage", objectType, folderOrDossier);
                            var invalidPreviewObject = rsdObject as IPreviewObject;
                            if (invalidPreviewObject != null)
                            {
                                invalidPreviewObject.CoverPage = new byte[0];
                            }
                        }
                    }
                    else if ((rsdObject as IPreviewObject)?.CoverPageUri != null)
                    {
                        // Display unavailable icon if cover page was not loaded properly
                        defaultImageString = string.Format("{0}{1}UnavailableCoverPage", objectType, folderOrDossier);
                    }
                }
                else if (values[1] is IPreviewObject)
                {
                    // Try to request for cover page
                    if (_coverPageLoader == null)
                    {
                        throw new ArgumentNullException(nameof(_coverPageLoader));
                    }

                    var previewObject = (IPreviewObject)values[1];

                    // The load runs on a worker thread so the UI binding is not blocked. The
                    // default image returned below shows until the object's cover page is filled.
                    Task.Run(() =>
                    {
                        _coverPageLoader.FillCoverPage(previewObject);
                    });
                }

                // If ImagesDictionary is unset or lacks the key, the result is UnsetValue.
                if (ImagesDictionary?.Contains(defaultImageString) ?? false)
                {
                    return ImagesDictionary[defaultImageString];
                }
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
