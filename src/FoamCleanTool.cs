using DG.Tweening;
using UnityEngine;

/// <summary>
/// The razor's foam cleaner: clears the foam the cream left.
/// </summary>
public class FoamCleanTool : MonoBehaviour
{
    public Transform foamContainer;

    public void RemoveAllFoam()
    {
        foreach (Transform foam in foamContainer)
        {
            var go = foam.gameObject;
            foam.DOScale(Vector3.zero, 0.3f).OnComplete(() => Destroy(go));
        }
    }
}
