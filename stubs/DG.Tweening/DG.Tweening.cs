// Stand-in for DOTween's DG.Tweening namespace: src imports it but calls nothing in it.
namespace DG.Tweening { internal class Imported { } }
