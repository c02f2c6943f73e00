/*
 * Requires implementers to report an element type and a desired view, both read-only.
 */
using Configurer.CommonObjects.ConfigurationClasses;

namespace FenleLix.TemplateSelectors
{
    public interface ITemplateElement
    {
        ElementType ElementType { get; }

        ElementDesiredView DesiredView { get; }
    }
}
