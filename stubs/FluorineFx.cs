// Stand-in for FluorineFx (not served here): the attribute that marks a class for its remoting gateway.
using System;

namespace FluorineFx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RemotingServiceAttribute : Attribute
    {
    }
}
