using UnityEngine;

/// <summary>
/// This make the camera smoothly follow boxes when needed
/// </summary>
public class CameraControll : MonoBehaviour
{
    //Essential variables as public static to be accessable from any where
    public static CameraControll Instance;

    //Private Variables
    private const int Height = 20;
    /// <summary>
    /// Goto(Vector2) and Move always keep this height. Only Goto(Vector3) can change it.
    /// </summary>
    private Vector3 Target = new Vector3(25, Height, 0);
    //Smoothdamp of speed
    [HideInInspector] public Vector3 Velocity = Vector3.zero;

    #region Callbacks

    public void Awake() //Callback executed when the instance is created
    {
        Instance = this;
    }

    public void Update() //Called once per frame
    {
        // Velocity carries the damping state between frames, with 0.2s smoothing time.
        transform.position = Vector3.SmoothDamp(transform.position, Target, ref Velocity, 0.2f);
    }

    #endregion
    #region Public Voids

    /// <summary>
    /// Go to the specified relative postion of camera
    /// </summary>
    /// <param name="target"></param>
    public void Goto(Vector2 target)
    {
        // The Vector2 y component maps to world z.
        Target = new Vector3(target.x, Height, target.y);
    }
    /// <summary>
    /// Go to the specified exact position of camera
    /// </summary>
    /// <param name="target"></param>
    public void Goto(Vector3 target)
    {
        Target = target;
    }
    /// <summary>
    /// Move the camera an amount relative to box sliding direction
    /// </summary>
    /// <param name="amount"></param>
    public void Move(Vector2 amount)
    {
        // This projects amount onto the two diagonals and rounds to whole units. For example,
        // amount (1, 0) shifts the target by (+1, 0, -1).
        int x = Mathf.RoundToInt(Target.x - amount.magnitude * Mathf.Cos(Vector2.Angle(new Vector2(-1,-1), amount) * Mathf.Deg2Rad));
        int z = Mathf.RoundToInt(Target.z - amount.magnitude * Mathf.Cos(Vector2.Angle(new Vector2(1,-1), amount) * Mathf.Deg2Rad));

        Target = new Vector3(x, Height, z);
    }
    #endregion
}
