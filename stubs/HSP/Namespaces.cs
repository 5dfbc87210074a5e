// Stand-in for the HSP SDK: the namespaces HSP.DataResolver and NELO, only so LFCUnityBehavior's using lines resolve (nothing in them is used).
namespace HSP.DataResolver { }
namespace NELO { }
