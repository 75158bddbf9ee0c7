// Stand-in for the Windows Phone SDK: namespaces that the app's files name in a using but never
// call into. Compiled with the app by WindowsPhone.targets, as an empty namespace in a referenced
// assembly does not exist for the compiler.
namespace System.Windows.Ink
{
}

namespace System.Windows.Documents
{
}

namespace Microsoft.Phone
{
}
