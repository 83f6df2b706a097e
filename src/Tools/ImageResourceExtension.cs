/*
 * A XAML markup extension that loads an image from an embedded resource in this class's assembly.
 * The resource name is the assembly name, a dot, and the Source text. An empty Source raises a
 * XamlParseException that carries the XAML line position when one is available. The non-generic
 * ProvideValue forwards to the typed one.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Tools {
    [ContentProperty("Source")]
    class ImageResourceExtension : IMarkupExtension<ImageSource> {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider) {
            if (string.IsNullOrEmpty(Source)) {
                var lineInfoProvider = serviceProvider.GetService(typeof(IXmlLineInfoProvider)) as IXmlLineInfoProvider;
                var lineInfo = lineInfoProvider?.XmlLineInfo ?? new XmlLineInfo();

                throw new XamlParseException("ImageResourceExtension requires Source property to be set", lineInfo);
            }
            return ImageSource.FromResource(GetType().GetTypeInfo().Assembly.GetName().Name + "." + Source,
                typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
            => ProvideValue(serviceProvider);
    }
}
