/*
 * Shows a themed modal with a title and HTML-formatted body text, filled either with a privacy
 * policy fetched through a WebClient or with terms of usage read from a string resource. Every
 * constructor runs Initialize, which inflates the layout, makes the exit button act as the hosting
 * activity's back press and sizes the title text. A caller then picks one of the two SetParams
 * methods. Each applies the theme colors before it fills the title and body.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Text;
using AndroidX.AppCompat.Widget;

using AndroidX.Core.Content;
using Xamarin.Essentials;
using Veltelio;
using Android.App;
using Android.OS;

namespace EvneRex.Views
{
	[Register("com.veltelio.PrivacyPolicyView")]
	public class PrivacyPolicyView : RelativeLayout
	{
		[Bind(Resource.Id.ExitButton)] public ImageView ExitButton { get; private set; }
		[Bind(Resource.Id.PrivacyPolicyText)] public TextView PrivacyPolicyText { get; private set; }
		[Bind(Resource.Id.Container)] public View Container { get; private set; }
		[Bind(Resource.Id.Logo)] public ImageView Logo { get; private set; }
		[Bind(Resource.Id.PrivacyTitleText)] public TextView PrivacyTitleText { get; private set; }
		[Bind(Resource.Id.PrivacyScrollView)] public ScrollView PrivacyScrollView { get; private set; }
		[Bind(Resource.Id.PrivacyWebView)] public WebView PrivacyWebView { get; private set; }

		private Context _context;

		public PrivacyPolicyView(Context context) : base(context) => Initialize(context);

		public PrivacyPolicyView(Context context, IAttributeSet attrs) : base(context, attrs) => Initialize(context);

		public PrivacyPolicyView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Initialize(context);

		private void Initialize(Context context)
		{
			// Inflating comes first so that the layout's views exist before
			// Utils.InitializeBindings runs and before the bound properties are used below.
			Inflate(context, Resource.Layout.privacy_policy_view, this);
			Utils.InitializeBindings(this);

			_context = context;

			// The context is cast to Activity, so this view must be created with an Activity
			// context. Closing it has the same effect as pressing back.
			ExitButton.Click += (sender, e) => { ((Activity)context).OnBackPressed(); };

			ScreenSizingConfig ScreenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
			PrivacyTitleText.SetTextSize(ComplexUnitType.Sp, ScreenSizingConfig.Title);
		}

		/// <summary>
		/// Because this is async void, callers cannot await it or see its exceptions. Network
		/// failures are caught below, so the body stays empty instead.
		/// </summary>
		public async void SetParams(ThemeHelper themeHelper, WebClient webClient)
		{
			SetTheme(themeHelper);

			PrivacyTitleText.Text = Resources.GetString(Resource.String.PrivacyPolicyTitle);

			// The body is cleared first, so text from an earlier call is not shown while the
			// download is pending.
			PrivacyPolicyText.Text = "";
			try
			{
				var url = Resources.GetString(Resource.String.VeltelioPrivacyUrl);
				// ConfigureAwait(true) resumes on the captured context, so when this is called
				// from the UI thread the TextFormatted assignment also runs there.
				var html = await webClient.DocumentationAsync("PrivacyPolicy", url).ConfigureAwait(true);
				PrivacyPolicyText.TextFormatted = HtmlCompat.FromHtml(html, HtmlCompat.FromHtmlModeLegacy);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}

		/// <summary>
		/// This is the synchronous counterpart of SetParams. Its HTML comes from a string resource
		/// read through the stored context, so no network call is made.
		/// </summary>
		public void SetParamsAsTermsOfUsage(ThemeHelper themeHelper)
		{
			SetTheme(themeHelper);
			PrivacyTitleText.Text = Resources.GetString(Resource.String.termsOfUsageTitle);
			var html = _context.GetString(Resource.String.termsOfUsageText);
			PrivacyPolicyText.TextFormatted = HtmlCompat.FromHtml(html, HtmlCompat.FromHtmlModeLegacy);
		}

		/// <summary>
		/// The theme's text color tints the exit icon, the title, the body and the logo. The modal
		/// background color goes only on the container.
		/// </summary>
		private void SetTheme(ThemeHelper themeHelper)
		{
			Color TextColor = new Color(themeHelper.GetTextColor());
			Color ModalBackgroundColor = new Color(themeHelper.GetModalBackgroundColor());
			ExitButton.SetColorFilter(TextColor);
			PrivacyTitleText.SetTextColor(TextColor);
			PrivacyPolicyText.SetTextColor(TextColor);
			Logo.SetColorFilter(TextColor);
			Container.SetBackgroundColor(ModalBackgroundColor);
		}
	}
}
