/*
 * Fades renderers by setting their material alpha from a curve sampled at elapsed time divided by
 * TimeToDissolve.
 */
using System.Collections.Generic;
using UnityEngine;

public class VegetoidDissolver : MonoBehaviour
{

    public AnimationCurve DissolveCurve;
    public List<Renderer> renderersToDissolveFor;
    public float TimeToDissolve = 10f;
    private float timeUnAttached = 0;

    // Update is called once per frame
    void Update()
    {
        timeUnAttached += Time.deltaTime;
        // For example, after 5 s with the default of 10, progress is 0.5. It keeps growing past 1.
        DissolveMaterials(timeUnAttached / TimeToDissolve);
    }

    private void DissolveMaterials(float progress)
    {
        foreach (var rend in renderersToDissolveFor)
        {
            // Reading rend.material gives this renderer its own material instance, so other
            // renderers are untouched.
            var currentMat = rend.material;
            var currentClr = currentMat.color;
            currentClr.a = DissolveCurve.Evaluate(progress);
            currentMat.color = currentClr;
            rend.material = currentMat;
        }
    }
}
