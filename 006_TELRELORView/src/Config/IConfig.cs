/*
 * A contract for getting and setting a Vidyo client configuration structure.
 */
using ServiceAccess;

namespace TELRELOR.View.Config
{
    interface IConfig
    {
        Vidyo32.VidyoClientRequestConfiguration StrucConfig
        {
            get;
            set;
        }
    }
}
