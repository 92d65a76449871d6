namespace Lantedor.Platform.Windows.Controls
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Lantedor.Platform.Interfaces.Security;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Utils;
    using Lantedor.Windows.Controls.CustomWindow;

    /// <summary>
    /// Dialog that asks for Multi-Factor additional information when logging in.
    /// </summary>
    public sealed partial class MultiFactorChallengeDlg
    {
        /// <summary>
        /// Identifies the IsResponseValidFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty IsResponseValidFormatProperty =
            DependencyProperty.Register(nameof(IsResponseValidFormat), typeof(bool), typeof(MultiFactorChallengeDlg), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the ResponseString dependency property.
        /// </summary>
        public static readonly DependencyProperty ResponseStringProperty =
            DependencyProperty.Register(nameof(ResponseString), typeof(string), typeof(MultiFactorChallengeDlg), new PropertyMetadata("", OnResponseTextChanged));

        /// <summary>
        /// Expected format of the response.
        /// </summary>
        private Regex m_responseFormat;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiFactorChallengeDlg"/> class.
        /// </summary>
        /// <param name="challenge"> Challenge.</param>
        public MultiFactorChallengeDlg(MultiFactorChallenge challenge)
        {
            if (challenge.ChallengeImage != null)
                ChallengeImage = challenge.ChallengeImage.ConvertBitmapToBitmapImage();

            if (challenge.MaxResponseLength > 0)
            {
                this.MaxResponseLength = challenge.MaxResponseLength;
            }

            m_responseFormat = challenge.ExpectedResponsePattern;

            ChallengeText = challenge.ChallengeText;

            InitializeComponent();
            m_responseBox.Focus();
            this.FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Called when the response string is changed
        /// </summary>
        /// <param name="d">DependencyObject.</param>
        /// <param name="e">Dependency property changed event args.</param>
        private static void OnResponseTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiFactorChallengeDlg)d).OnResponseTextChanged();
        }

        /// <summary>
        /// Called when the response string is changed
        /// </summary>
        private void OnResponseTextChanged()
        {
            this.IsResponseValidFormat = this.m_responseFormat?.IsMatch(this.ResponseString)??true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the response has a valid format.
        /// This is a dependency property.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the response has a valid format, otherwise, <c>false</c>.
        /// </value>
        public bool IsResponseValidFormat
        {
            get => (bool)GetValue(IsResponseValidFormatProperty);
            set => SetValue(IsResponseValidFormatProperty, value);
        }

        /// <summary>
        /// Gets or sets the challenge image for the dialog interface.
        /// </summary>
        public BitmapImage ChallengeImage
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the max response length.
        /// </summary>
        public int MaxResponseLength { get; private set; } = int.MaxValue;

        /// <summary>
        /// Gets or sets the challenge text for the dialog interface.
        /// </summary>
        public string ChallengeText
        {
            get; private set;
        }

        /// <summary>
        /// Gets the Multi-Factor challenge result.
        /// </summary>
        public MultiFactorResponse Result { get; private set; } = new MultiFactorResponse { Result = AuthResult.Failed };

        /// <summary>
        /// Gets or sets the response string. This is a dependency property.
        /// </summary>
        public string ResponseString
        {
            get => (string)GetValue(ResponseStringProperty);
            set => SetValue(ResponseStringProperty, value);
        }

        /// <summary>
        /// Handles cancel button click event
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Click event</param>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles ok button click event
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Click event</param>
        private void OnButtonOkClick(object sender, RoutedEventArgs e)
        {
            Result = new MultiFactorResponse() { Response = ResponseString, Result = AuthResult.Success };
            Close();
        }
    }
}
