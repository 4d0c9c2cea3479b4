/*
 * Pairs two teleport points. An item passed in along with the point it entered is moved to the
 * other point, and both points' particle effects play. Its body keeps its speed but is sent along
 * the exit point's facing. Awake expects exactly two Trans children and logs an error otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransBlock : MonoBehaviour {

    private List<Trans> m_TransList;
    private List<ParticleSystem> m_TransParticle;

    // Use this for initialization
    void Awake () {
        m_TransList = new List<Trans>();
        Trans[] transNodes = gameObject.transform.GetComponentsInChildren<Trans>();
        if (transNodes.Length != 2)
        {
            Debug.LogError("TransBlock 需要两个Trans节点.");
        }
        m_TransList.Add(transNodes[0]);
        m_TransList.Add(transNodes[1]);

        m_TransParticle = new List<ParticleSystem>();
        m_TransParticle.Add(transNodes[0].gameObject.FindGameObject("trasparticle").GetComponent<ParticleSystem>());
        m_TransParticle.Add(transNodes[1].gameObject.FindGameObject("trasparticle").GetComponent<ParticleSystem>());
    }

    /// <summary>
    /// If transFrom matches neither point, the first point is used as the exit. The exit's z
    /// rotation sets the new direction, so at 90 degrees a body moving at speed 5 leaves with
    /// velocity (0, 5). Both the rigidbody and the transform are moved so that they agree.
    /// </summary>
    public void Transport(GameObject item, Trans transFrom)
    {
        Rigidbody2D body = item.GetComponent<Rigidbody2D>();
        GameObject target = null;
        foreach (var trans in m_TransList)
        {
            if (trans != transFrom)
            {
                target = trans.gameObject;
                break;
            }
        }

        foreach (var particle in m_TransParticle)
        {
            particle.gameObject.SetActive(true);
            particle.Play();
        }

        body.position = target.transform.position;
        item.transform.position = target.transform.position;

        float angle = target.transform.eulerAngles.z;
        float speed = body.velocity.magnitude;
        Vector2 direction = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));
        direction.Normalize();
        body.velocity = direction * speed;
    }

    // Update is called once per frame
    void Update () {

    }
}
