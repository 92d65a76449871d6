/*
 * Builds the splash screen background by drawing onto a DrawingVisual and rendering the result to
 * a frozen bitmap the size of the background image. The layers are the background, a product logo,
 * a company logo, and optional name and icon images. The parameterless GenerateSplashImage
 * supplies the default product logo. The one-argument overload loads the icon and name images from
 * the entry assembly's resources, and the three-argument overload does the compositing. When
 * Branding.Current is set, its non-empty base64 fields replace the company and product logos.
 * SplashScreenBackgroundImage regenerates the image on each read.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Drawing;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Utils;
using Lantedor.Windows.Data.Application;
using Size = System.Windows.Size;
using System.IO;
using System.Windows.Media.Imaging;

namespace Lantedor.Synergis.Windows.Data.Application
{
    /// <summary>
    /// Abstract class that handles the translation of the Content.
    /// </summary>
    public abstract class PlatformSplashScreenData : SplashScreenData
    {
        #region ISplashScreenData members

        /// <summary>
        /// The text of the tooltip for the cancel button.
        /// </summary>
        public override string CancelButtonTooltip => TLanguage.GetString(7878);

        /// <summary>
        /// The text of the tooltip for the minimize button.
        /// </summary>
        public override string MinimizeButtonTooltip => TLanguage.GetString(7877);

        /// <summary>
        /// The image used as a background of the SplashScreenWindow.
        /// </summary>
        public override ImageSource SplashScreenBackgroundImage => GenerateSplashImage();

        #endregion

        #region private methods
        /// <summary>
        /// Returns null for a null or empty string; otherwise it decodes the bytes into a
        /// BitmapImage. Convert.FromBase64String throws FormatException on malformed input, and
        /// this method does not catch it.
        /// </summary>
        private BitmapImage CreateImageFromBase64(string base64)
        {
            BitmapImage result = null;

            if(string.IsNullOrEmpty(base64) == false)
            {
                var binaryData = Convert.FromBase64String(base64);
                var MS = new MemoryStream(binaryData);

                result = new BitmapImage();
                result.BeginInit();
                result.StreamSource = MS;
                result.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                result.Freeze();
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Method to generate our current splash image
        /// </summary>
        /// <returns>ImageSource</returns>
        protected ImageSource GenerateSplashImage()
        {
            var companyLogo = ImageProvider.GetImageSource(SplashScreenImage.LogoSecurityCenter);
            return GenerateSplashImage(companyLogo);
        }

        /// <summary>
        /// Generates the splashscreen image.
        /// </summary>
        /// <param name="logo">Logo of the product.</param>
        /// <returns>The generated image source.</returns>
        protected ImageSource GenerateSplashImage(ImageSource logo)
        {
            var assembly = Assembly.GetEntryAssembly();
            var assemblyName = assembly.GetName().Name;

            var iconUri = new Uri($"pack://application:,,,/{assemblyName};Component/Resources/{"Icon"}.png");
            // The loaded source may be null; the drawing overload skips any null name or icon
            // image.
            var iconSource = LoadImageSourceSafe(iconUri);

            var nameUri = new Uri($"pack://application:,,,/{assemblyName};Component/Resources/{"Name"}.png");
            var nameSource = LoadImageSourceSafe(nameUri);

            return GenerateSplashImage(logo, iconSource, nameSource);
        }

        /// <summary>
        /// Generates the splashscreen image.
        /// </summary>
        /// <param name="logo">Logo of the product.</param>
        /// <param name="icon">Icon of the product</param>
        /// <param name="name">Name image of the product</param>
        /// <returns>The generated image source.</returns>
        protected ImageSource GenerateSplashImage(ImageSource logo, ImageSource icon, ImageSource name)
        {
            // Both bounds are 600 by 50. A logo within them is drawn at its native size, and a
            // larger one is passed to ScaleIfNeeded.
            var LOGO_SIZE = new Size(600, 50);
            var MAX_SIZE = new Size(600, 50);

            // The background's width and height set the canvas: every right-aligned position and
            // the final bitmap size derive from them.
            var bgImage = ImageProvider.GetImageSource(SplashScreenImage.BackgroundSecurityCenter);
            var companyLogo = ImageProvider.GetImageSource(SplashScreenImage.LogoLantedor);

            var branding = Branding.Current;
            // Each logo is overridden only when its branding field is non-empty. An empty
            // CompanyLogo keeps the default company logo, and an empty ProductLogo keeps the logo
            // argument.
            if (branding != null)
            {
                if (string.IsNullOrEmpty(branding.CompanyLogo) == false)
                {
                    companyLogo = CreateImageFromBase64(branding.CompanyLogo);
                }

                if (string.IsNullOrEmpty(branding.ProductLogo) == false)
                {
                    logo = CreateImageFromBase64(branding.ProductLogo);
                }
            }


            // The margin insets the images aligned to the right and bottom edges.
            const double margin = 36;

            var dWriter = new DrawingVisual();
            // Content drawn through this context is committed only when it is closed, so Close
            // must run before rendering.
            var cxt = dWriter.RenderOpen();

            // Draw the backgoround
            cxt.DrawImage(bgImage, new Rect(0, 0, bgImage.Width, bgImage.Height));

            // Draw the product logo
            if (logo != null)
            {
                var size = ScaleIfNeeded(new Size(logo.Width, logo.Height), MAX_SIZE);
                // The product logo is anchored at the top-left point 28, 49.
                cxt.DrawImage(logo, new Rect(28, 49, size.Width, size.Height));
            }

            // Draw the company logo
            if (companyLogo != null)
            {
                
                var size = ScaleIfNeeded(new Size(companyLogo.Width, companyLogo.Height), LOGO_SIZE);
                // The company logo is placed bottom-right. For example, an 800 by 500 background
                // and a 200 by 50 logo give a rect at x = 800 - 200 - 36 = 564 and y = 500 - 50 -
                // 36 = 414.
                cxt.DrawImage(companyLogo, new Rect(bgImage.Width - size.Width - margin, bgImage.Height - size.Height - margin, size.Width, size.Height));
            }

            // Draw the product icon
            if (name != null)
            {
                // The name image is right-aligned 8 units further in than the margin, at y = 54,
                // and drawn unscaled.
                cxt.DrawImage(name, new Rect(bgImage.Width  - name.Width - margin -8, 54, name.Width, name.Height));
            }
            if (icon != null)
            {
                // The icon is right-aligned at the margin, at y = 145, and drawn unscaled.
                cxt.DrawImage(icon, new Rect(bgImage.Width  - icon.Width - margin, 145, icon.Width, icon.Height));
            }

            cxt.Close();
            var bgSize = new Size(bgImage.Width, bgImage.Height);
            var image = dWriter.RenderWriteableBitmap(bgSize);
            // Freezing lets the returned image be shared across threads by the UI.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// A 300 by 40 size fits within 600 by 50 and is returned unchanged. A 900 by 40 size
        /// exceeds the width, so it is passed to DrawUtil.SizeRectWithConstantAspectRatio.
        /// </summary>
        private Size ScaleIfNeeded(Size size, Size maxSize)
        {
            var newSize = size;
            if (size.Height > maxSize.Height || size.Width > maxSize.Width)
            {
                newSize = DrawUtil.SizeRectWithConstantAspectRatio(size, maxSize);
            }
            return newSize;
        }
    }
}
