/*
 * Shows the owning player's nickname. Each frame it turns the tag to match the main camera's
 * forward direction so the text faces the viewer.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;

public class NameTag : MonoBehaviourPun
{
    Transform mainCam;
    public TextMesh text;

    void Awake()
    {
        mainCam = Camera.main.transform;
        text.text = photonView.Owner.NickName;
    }

    void Update()
    {
        transform.LookAt(transform.position + mainCam.forward);
    }
}
