// Stand-in for the Obvelor namespace: EyeLashView.cs has `using Obvelor;` and uses nothing from it. A namespace
// without types is not written into the assembly, so it holds one internal placeholder type.
namespace Obvelor { internal static class Placeholder { } }
