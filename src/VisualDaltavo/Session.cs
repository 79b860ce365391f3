using System.Text;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;

namespace VisualDaltavo
{
    /// <summary>
    /// The encoding is never set in this class; derived sessions must supply it.
    /// </summary>
    public class Session
    {
        Encoding mEncoding;

        protected Session()
        {
        }

        public Encoding Encoding
        {
            get { return mEncoding; }
        }
    }
}
