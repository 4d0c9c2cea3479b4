/*
 * Drives a conveyor surface. Awake reads the speed from the required SurfaceEffector2D and
 * switches the effector off. Update then counts down startDelay, enables the effector once, and
 * spins the child wheels "circle1" and "circle2" at a rate tied to that speed. In PingPong mode it
 * also negates the speed every ChangeDirectionTime seconds and writes it back to the effector.
 */
using UnityEngine;


[RequireComponent(typeof(SurfaceEffector2D), typeof(BoxCollider2D), typeof(Rigidbody2D))]
public class ConveyorBlock : MonoBehaviour
{
    public enum ConveryorType
    {
        Loop,
        PingPong,
    }

    public float startDelay = 0;
    bool istart;
    private bool isForward = true;
    public ConveryorType converyorType;
    private Material mat;
    private SurfaceEffector2D surfaceEffect;
    private float speed;
    private MaterialPropertyBlock prop;

    public float durationTime;
    public float ChangeDirectionTime = 3;
    private Transform circle1;
    private Transform circle2;

    void Awake()
    {
        surfaceEffect = this.gameObject.GetComponent<SurfaceEffector2D>();
        mat = this.gameObject.GetComponent<SpriteRenderer>().material;
        speed = surfaceEffect.speed;
        circle1 = gameObject.transform.Find("circle1");
        circle2 = gameObject.transform.Find("circle2");
        // Kept off so nothing is carried along until startDelay has run out.
        surfaceEffect.enabled = false;
    }

    void Update()
    {
        if (startDelay > 0)
        {
            startDelay -= Time.deltaTime;
            return;
        }

        if (!istart)
        {
            surfaceEffect.enabled = true;
            istart = true;
        }
        // The negative z angle turns the wheels clockwise for a positive speed; for example, speed
        // 2 turns each wheel 200 degrees per second.
        circle1.Rotate(new Vector3(0, 0, -speed*Time.deltaTime*100));
        circle2.Rotate(new Vector3(0, 0, -speed * Time.deltaTime * 100));
        if (converyorType == ConveryorType.Loop)
        {
            return;
        }

        durationTime += Time.deltaTime;
        // With ChangeDirectionTime 3 the belt reverses every 3 seconds. durationTime is public, so
        // a non-zero inspector value makes the first flip come sooner.
        if (durationTime >= ChangeDirectionTime)
        {
            isForward = !isForward;
            speed = -speed;
           surfaceEffect.speed = speed;
            durationTime = 0;
        }
    }



}
