using System.Text;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;

namespace VisualDaltavo
{
    /// <summary>
    /// Derived sessions supply the encoding through the protected constructor.
    /// </summary>
    public class Session
    {
        Encoding mEncoding;

        protected Session()
        {
        }

        protected Session(Encoding encoding)
        {
            mEncoding = encoding;
        }

        public Encoding Encoding
        {
            get { return mEncoding; }
        }
    }
}
