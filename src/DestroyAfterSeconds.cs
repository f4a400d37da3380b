/*
 * Destroys its object fTime seconds after it starts.
 */
using UnityEngine;

public class DestroyAfterSeconds : MonoBehaviour
{
    public float fTime;

    void Start()
    {
        Destroy(gameObject, fTime);
    }
}
