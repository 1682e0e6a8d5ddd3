// Stand-in for the maker's agent framework: the arguments passed to event handlers.
using System;

namespace Torritix.Client.Framework.Common
{
    public class EventManagerArgs : EventArgs
    {
    }
}
