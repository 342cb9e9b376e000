/*
 * XmlSerializer mapping for an OPML document whose root element is opml, with no namespace, and
 * whose body holds a list of outline elements. Each outline carries its text, guide_id and image
 * as XML attributes, and an attribute that is absent comes back as null.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Net.Http;
using Veltelio.UnityWebService.Client;
namespace Veltelio
{
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute("opml", Namespace="", IsNullable=false)]
	public class opml {
		/// <summary>
		/// Null when the document has no body element; otherwise one entry per outline child.
		/// </summary>
		private opmlBodyOutline[] bodyField;

		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("outline", IsNullable=false)]
		public opmlBodyOutline[] body {
			get {
				return this.bodyField;
			}
			set {
				this.bodyField = value;
			}
		}
	}

	/// <remarks/>
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class opmlBodyOutline {

		private string textField;

		private string guideIdField;

		private string imageField;

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string text {
			get {
				return this.textField;
			}
			set {
				this.textField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string guide_id {
			get {
				return this.guideIdField;
			}
			set {
				this.guideIdField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string image {
			get {
				return this.imageField;
			}
			set {
				this.imageField = value;
			}
		}
	}
}
