using System;
using System.Net;
using System.Windows.Navigation;

namespace AmazingAlex
{
	/// <summary>
	/// Maps URIs for protocol associations to the main page.
	/// </summary>
	class AssociationUriMapper : UriMapperBase
	{
		// Map URIs coming in from protocol associations mapping them to pages
		// within the application.
		String tempUri;

		/// <summary>
		/// Any URI that contains the scheme anywhere, even when encoded, goes to MainPage; App then
		/// reads the link from the navigation event.
		/// </summary>
		public override Uri MapUri(Uri uri)
		{
			// MainPage: (this is the external link, located among aalex:)
			tempUri = HttpUtility.UrlDecode(uri.ToString());

			// URI association launch for the aalex: protocol.
			if (tempUri.Contains("aalex:"))
			{
				return new Uri("/MainPage.xaml", UriKind.Relative);
			}

			// Otherwise perform normal launch.
			return uri;
		}
	}
}
