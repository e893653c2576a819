// Stand-in for SDK namespaces that src/ only imports (DOTween, MEC, Facebook); not their code. Empty declarations are enough for `using`.
namespace DG.Tweening { }
namespace MEC { }
namespace Facebook.Unity { }
