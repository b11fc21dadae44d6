using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Aras.Net.Configuration;

/// <summary>
/// The headers list; each element is its own key, so a name may appear more than once.
/// </summary>
public class HeadersElement : ConfigurationElementCollection, IHeadersSection
{
    public IList<KeyValuePair<string, string>> Headers =>
        this.Cast<HeaderElement>().Select(x => new KeyValuePair<string, string>(x.Name, x.Value)).ToList();

    protected override ConfigurationElement CreateNewElement() => new HeaderElement();

    protected override object GetElementKey(ConfigurationElement element) => element;
}
