/*
 * StringWriter that reports UTF-8 as its encoding instead of StringWriter's default UTF-16.
 */
using System.IO;
using System.Text;

namespace JalveTec.Backend
{
    public sealed class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
