using Microsoft.Expression.Encoder;

namespace PresentationPlugin
{
}
