// Stand-in for ExitGames.Client.Photon.Hashtable, the table Photon sends properties in.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        /// <summary>
        /// A missing key reads as null, as in Photon's table.
        /// </summary>
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}
