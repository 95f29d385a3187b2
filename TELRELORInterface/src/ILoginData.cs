/*
 * Declares login data: a list of server addresses and a list of user names, each with a selected
 * entry, plus a password and a read-only AddressFillName.
 */
using System.Collections.Generic;

namespace TELRELOR.Interface
{
    public interface ILoginData
    {
        System.Collections.Generic.List<string> LoginDomains { get; set; }
        string SelectedAddress { get; set; }
        System.Collections.Generic.List<string> UserNames { get; set; }
        string SelecdUserName { get; set; }
        string UserPass { get; set; }
        string AddressFillName { get; }
    }
}
