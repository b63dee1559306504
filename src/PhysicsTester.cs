/*
 * Test harness: each Space press alternates between destroying the current throwable and spawning
 * a fresh one from the prefab at the original position.
 */
using UnityEngine;

public class PhysicsTester : MonoBehaviour
{
    public GameObject prefab;
    public VegetoidThrowable Vegetoid;
    private bool thrown = false;
    private Vector3 startPos;

    private void Start()
    {
        // Read once, so every respawn returns to the starting spot of the throwable assigned at
        // start.
        startPos = Vegetoid.transform.position;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.Log($"go power rangers go");
            if (thrown)
                Destroy(Vegetoid.gameObject);
            else
            {
                var go = Instantiate(prefab, startPos, Quaternion.identity);
                Vegetoid = go.GetComponent<VegetoidThrowable>();
            }
            thrown = !thrown;
        }
    }
}
