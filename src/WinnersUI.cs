/*
 * Each frame, reads the verified Quantum frame and writes one line per winner, the nickname then
 * the one-based position, into a text label. The label is left as it is while no game or frame
 * exists.
 */
using Quantum;
using UnityEngine;
using UnityEngine.UI;

public unsafe class WinnersUI : MonoBehaviour
{
    public Text WinnersText;
    
    void Update()
    {
        var f = QuantumRunner.Default?.Game?.Frames.Verified;
        if (f == null) return;

        // Global is a pointer, which is why the class is marked unsafe.
        var winners = f.ResolveList(f.Global->Winners);

        string info = "";
        for (int i = 0; i < winners.Count; i++)
        {
            var p = f.GetRunTimePlayer(winners[i]);
            info += $"{p.Nickname} {i + 1}\n";
        }
        
        WinnersText.text = info;
    }
}
