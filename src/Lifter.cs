/*
 * Drives a forklift that moves in whole-unit steps. The public start methods only set direction
 * flags. While a flag stays set, Update repeats one step per timer interval until a Stop method
 * clears it or a collision probe fails. Before each step a Check method tests overlap volumes
 * against the floor and box layers. When a box is carried, it and its stacked children are also
 * tested, shifted by that step. Lifting an empty fork tries PickUpTheBox, which reparents the hit
 * box to Fork. Backing up, turning and lowering call LeaveTheBoxIfPossible, which sets the box on
 * the floor or on one supporting box.
 */
using UnityEngine;

public class Lifter : MonoBehaviour
{
	/// <summary>
	/// Static handle assigned in Awake, so it refers to the most recently awakened Lifter.
	/// </summary>
	public static Lifter Instance;

	[HideInInspector]
	public bool Controlling = false;

	[HideInInspector]
	public bool HasBox = false;

	[HideInInspector]
	public Transform mBox;

	[HideInInspector]
	public Box mBoxBox;

	[HideInInspector]
	public Transform[] ChildBoxes;

	public LayerMask BoxesLayer;
	public LayerMask FloorLayer;
	public LayerMask DefaultLayer;

	public Transform Fork;

	/// <summary>
	/// When true, the start methods ignore requests. The Stop methods and any flag that is already
	/// set are unaffected.
	/// </summary>
	public bool MoveLock = false;

	bool movingForth = false;
	bool movingBack = false;
	float nextMoveTime;

	bool turningLeft = false;
	bool turningRight = false;
	float nextTurnTime;

	bool liftingUp = false;
	bool liftingDown = false;
	/// <summary>
	/// Fork height in whole units, kept between 0 and 15 by the guards in Update. Fork's world y is
	/// set directly to this value.
	/// </summary>
	public int liftPos = 0;
	const int liftPosMin = 0;
	const int liftPosMax = 15;
	float nextLiftTime;

	/// <summary>
	/// Shared by moving and lifting. The first step after a Stop waits 0.1 s (move) or 0.08 s
	/// (lift) before the next one, and later steps wait 0.02 s.
	/// </summary>
	bool firstStep = true;
	
	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		// StopMoving sets nextMoveTime to the current time, so a new press steps on the next
		// frame. For example, a first step at t=1.00 schedules the next at 1.10, then steps follow
		// every 0.02 s.
		if (movingForth && Time.time > nextMoveTime)
		{

			if (CheckForward())
			{
				// TransformPoint of local (0,0,1) moves the lifter one unit along its own facing.
				transform.position = transform.TransformPoint(new Vector3(0, 0, 1));
				nextMoveTime = Time.time + (firstStep ? 0.1f : 0.02f);
				if (firstStep) firstStep = false;
				CameraControll.Instance.Goto(new Vector2(transform.position.x, transform.position.z));
				AudioManager.Instance.Play("move");
			}
			else
			{
				AudioManager.Instance.Play("move_wrong");
				StopMoving();
			}
		}

		if (movingBack && Time.time > nextMoveTime)
		{
			if (CheckBackward())
			{
				// The drop is tried before the backward step, so a box that has support is
				// released in place and stays behind as the lifter backs away.
				LeaveTheBoxIfPossible();
				transform.position = transform.TransformPoint(new Vector3(0, 0, -1));
				nextMoveTime = Time.time + (firstStep ? 0.1f : 0.02f);
				if (firstStep) firstStep = false;
				CameraControll.Instance.Goto(new Vector2(transform.position.x, transform.position.z));
				AudioManager.Instance.Play("move");
			}
			else
			{
				AudioManager.Instance.Play("move_wrong");
				StopMoving();
			}
		}

		if (turningLeft && Time.time > nextTurnTime)
		{
			if (CheckLeftTurn())
			{
				LeaveTheBoxIfPossible();
				// The pivot is the point one unit ahead of the origin, not the origin itself. A
				// rotation of -90 about world up is a left turn. Turns repeat every 0.3 s while
				// held, with no first-step delay.
				transform.RotateAround(transform.TransformPoint(new Vector3(0, 0, 1)), Vector3.up, -90);
				nextTurnTime = Time.time + 0.3f;
				AudioManager.Instance.Play("turn", 0.2f);
			}
			else
			{
				AudioManager.Instance.Play("move_wrong");
				StopTurning();
			}
		}

		if (turningRight && Time.time > nextTurnTime)
		{
			if(CheckRightTurn())
			{
				LeaveTheBoxIfPossible();
				transform.RotateAround(transform.TransformPoint(new Vector3(0, 0, 1)), Vector3.up, 90);
				nextTurnTime = Time.time + 0.3f;
				AudioManager.Instance.Play("turn", 0.2f);
			}
			else
			{
				AudioManager.Instance.Play("move_wrong");
				StopTurning();
			}
		}

		// At liftPos 15 nothing happens: there is no sound and liftingUp stays set.
		if (liftingUp && Time.time > nextLiftTime && liftPos < liftPosMax )
		{
			if(HasBox)
			{
				if(CheckBoxesTop())
				{
					liftPos++;
					Fork.position = new Vector3(Fork.position.x, liftPos, Fork.position.z);
					nextLiftTime = Time.time + (firstStep ? 0.08f : 0.02f);
					firstStep = false;
					AudioManager.Instance.Play("move");
				}
				else
				{
					AudioManager.Instance.Play("move_wrong");
					StopLifting();
				}
			}
			else
			{
				// With an empty fork, each up step first tries to grab a box in front. A
				// successful grab sets HasBox, so later steps take the loaded branch above.
				if(PickUpTheBox())
				{
					if(CheckBoxesTop())
					{
						liftPos++;
						Fork.position = new Vector3(Fork.position.x, liftPos, Fork.position.z);
						nextLiftTime = Time.time + (firstStep ? 0.08f : 0.02f);
						firstStep = false;
						AudioManager.Instance.Play("box_grab");
					}
					else
					{
						AudioManager.Instance.Play("move_wrong");
						// The box just grabbed is released where it is instead of rising.
						LeaveTheBoxIfPossible();
					}
				}
				else
				{
					if (CheckForkTop())
					{
						liftPos++;
						Fork.position = new Vector3(Fork.position.x, liftPos, Fork.position.z);
						nextLiftTime = Time.time + (firstStep ? 0.08f : 0.02f);
						firstStep = false;
						AudioManager.Instance.Play("move");
					}
					else
					{
						AudioManager.Instance.Play("move_wrong");
						StopLifting();
					}
				}
			}
		}

		if (liftingDown && Time.time > nextLiftTime && liftPos > liftPosMin )
		{
			// Lowering needs free space under the fork and, when loaded, under the box and each
			// child. After every step down, LeaveTheBoxIfPossible checks whether the box now rests
			// on something.
			if (CheckForkBottom() && (!HasBox || CheckBoxesBottom()))
			{
				liftPos--;
				Fork.position = new Vector3(Fork.position.x, liftPos, Fork.position.z);
				LeaveTheBoxIfPossible();
				nextLiftTime = Time.time + (firstStep ? 0.08f : 0.02f);
				firstStep = false;
				AudioManager.Instance.Play("move");
			}
			else
			{
				AudioManager.Instance.Play("move_wrong");
				StopLifting();
			}
		}
	}

	/// <summary>
	/// Every probe runs and any failure makes the result false. The probes require floor 5 units
	/// ahead, no box in the column 4.6 to 5.4 ahead between heights 0.1 and 15.9, and none at the
	/// fork tip or above the fork base. The carried stack, shifted one unit forward, must also be
	/// clear.
	/// </summary>
	bool CheckForward()
	{
		bool ret = true;

		if (!Physics.CheckBox(transform.TransformPoint(new Vector3(0, -0.5f, 5)), new Vector3(3.4f, 0.4f, 0.4f), transform.rotation, FloorLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(transform.TransformPoint(new Vector3(0, 8, 5)), new Vector3(3.4f, 7.9f, 0.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(0, 0.5f, 3)), new Vector3(1.4f, 0.4f, 0.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(0, 3.5f, -1)), new Vector3(1.4f, 2.4f, 0.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (HasBox)
		{
			if (Physics.CheckBox(mBoxBox.GetCenter() + transform.forward, mBoxBox.Type.HalfSize, mBox.rotation, BoxesLayer))
			{
				ret = false;
			}

			for (int i = 0; i < ChildBoxes.Length; i++)
			{
				if (Physics.CheckBox(ChildBoxes[i].GetComponent<Box>().GetCenter() + transform.forward, ChildBoxes[i].GetComponent<Box>().Type.HalfSize, ChildBoxes[i].rotation, BoxesLayer))
				{
					ret = false;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Requires floor 3 units behind, a clear column 6 units behind up to height 6.9, and a clear
	/// band 3 units behind from height 7.1 to 15.9.
	/// </summary>
	bool CheckBackward()
	{
		bool ret = true;

		if (!Physics.CheckBox(transform.TransformPoint(new Vector3(0, -0.5f, -3)), new Vector3(3.4f, 0.4f, 0.4f), transform.rotation, FloorLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(transform.TransformPoint(new Vector3(0, 3.5f, -6)), new Vector3(3.4f, 3.4f, 0.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(transform.TransformPoint(new Vector3(0, 11.5f, -3)), new Vector3(3.4f, 4.4f, 0.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (HasBox)
		{
			if (Physics.CheckBox(mBoxBox.GetCenter() - transform.forward, mBoxBox.Type.HalfSize, mBox.rotation, BoxesLayer))
			{
				ret = false;
			}

			for (int i = 0; i < ChildBoxes.Length; i++)
			{
				if (Physics.CheckBox(ChildBoxes[i].GetComponent<Box>().GetCenter() - transform.forward, ChildBoxes[i].GetComponent<Box>().Type.HalfSize, ChildBoxes[i].rotation, BoxesLayer))
				{
					ret = false;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// The rear swings right during a left turn, hence the probe at local x=5.5. A point at local
	/// (0,0,-4) is (0,-5) from the pivot and lands at (5,0,1) after turning. The carried-box
	/// formula maps (x,z) to (-(z-1), x+1), so a center at (0,y,3) lands at (-2,y,1), two units
	/// left of the pivot.
	/// </summary>
	bool CheckLeftTurn()
	{
		bool ret = true;

		if (Physics.CheckBox(transform.TransformPoint(new Vector3(5.5f, 3.5f, 1)), new Vector3(1.9f, 3.4f, 3.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(-5.5f, 0.5f, -5)), new Vector3(1.9f, 0.4f, 1.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(-2, 3.5f, -5)), new Vector3(0.4f, 2.4f, 1.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (HasBox)
		{
			Vector3 boxPos = transform.InverseTransformPoint(mBoxBox.GetCenter());

			if (Physics.CheckBox(transform.TransformPoint(new Vector3(-(boxPos.z - 1), boxPos.y, boxPos.x + 1)), mBoxBox.Type.HalfSize, mBox.rotation * Quaternion.Euler(Vector3.up * -90), BoxesLayer))
			{
				ret = false;
			}

			for (int i = 0; i < ChildBoxes.Length; i++)
			{
				boxPos = transform.InverseTransformPoint(ChildBoxes[i].GetComponent<Box>().GetCenter());

				if (Physics.CheckBox(transform.TransformPoint(new Vector3(-(boxPos.z - 1), boxPos.y, boxPos.x + 1)), ChildBoxes[i].GetComponent<Box>().Type.HalfSize, ChildBoxes[i].rotation * Quaternion.Euler(Vector3.up * -90), BoxesLayer))
				{
					ret = false;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Mirror of CheckLeftTurn. The rear swings to negative x, and a center at (0,y,3) lands at
	/// (2,y,1).
	/// </summary>
	bool CheckRightTurn()
	{
		bool ret = true;

		if (Physics.CheckBox(transform.TransformPoint(new Vector3(-5.5f, 3.5f, 1)), new Vector3(1.9f, 3.4f, 3.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(5.5f, 0.5f, -5)), new Vector3(1.9f, 0.4f, 1.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(2, 3.5f, -5)), new Vector3(0.4f, 2.4f, 1.4f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		if (HasBox)
		{
			Vector3 boxPos = transform.InverseTransformPoint(mBoxBox.GetCenter());

			if (Physics.CheckBox(transform.TransformPoint(new Vector3(boxPos.z - 1, boxPos.y, -boxPos.x + 1)), mBoxBox.Type.HalfSize, mBox.rotation * Quaternion.Euler(Vector3.up * 90), BoxesLayer))
			{
				ret = false;
			}

			for(int i = 0; i < ChildBoxes.Length; i++)
			{
				boxPos = transform.InverseTransformPoint(ChildBoxes[i].GetComponent<Box>().GetCenter());

				if (Physics.CheckBox(transform.TransformPoint(new Vector3(boxPos.z - 1, boxPos.y, -boxPos.x + 1)), ChildBoxes[i].GetComponent<Box>().Type.HalfSize, ChildBoxes[i].rotation * Quaternion.Euler(Vector3.up * 90), BoxesLayer))
				{
					ret = false;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Tests a slab one unit above the fork base for boxes, and is used when lifting an empty fork.
	/// </summary>
	bool CheckForkTop()
	{
		bool ret = true;

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(0, 1.5f, -0.5f)), new Vector3(1.4f, 0.4f, 1.9f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		return ret;
	}

	/// <summary>
	/// Tests a slab one unit below the fork base, so lowering stops on anything underneath.
	/// </summary>
	bool CheckForkBottom()
	{
		bool ret = true;

		if (Physics.CheckBox(Fork.TransformPoint(new Vector3(0, -0.5f, -0.5f)), new Vector3(1.4f, 0.4f, 1.9f), transform.rotation, BoxesLayer))
		{
			ret = false;
		}

		return ret;
	}

	/// <summary>
	/// Tests the whole carried stack shifted one unit along the lifter's up axis. The stack must
	/// not overlap any box there.
	/// </summary>
	bool CheckBoxesTop()
	{
		bool ret = true;

		if (Physics.CheckBox(mBoxBox.GetCenter() + transform.up, mBoxBox.Type.HalfSize, mBox.rotation, BoxesLayer))
		{
			ret = false;
		}

		for (int i = 0; i < ChildBoxes.Length; i++)
		{
			if (Physics.CheckBox(ChildBoxes[i].GetComponent<Box>().GetCenter() + transform.up, ChildBoxes[i].GetComponent<Box>().Type.HalfSize, ChildBoxes[i].rotation, BoxesLayer))
			{
				ret = false;
			}
		}

		return ret;
	}

	bool CheckBoxesBottom()
	{
		bool ret = true;

		if (Physics.CheckBox(mBoxBox.GetCenter() - transform.up, mBoxBox.Type.HalfSize, mBox.rotation, BoxesLayer))
		{
			ret = false;
		}

		for (int i = 0; i < ChildBoxes.Length; i++)
		{
			if (Physics.CheckBox(ChildBoxes[i].GetComponent<Box>().GetCenter() - transform.up, ChildBoxes[i].GetComponent<Box>().Type.HalfSize, ChildBoxes[i].rotation, BoxesLayer))
			{
				ret = false;
			}
		}

		return ret;
	}

	/// <summary>
	/// A box cast starts inside the fork (local z -3, height 1.5) and sweeps 1 unit forward. The
	/// first box hit becomes the carried one. A parent on layer 8 marks it as stacked, so it is
	/// removed from that Box's child list before being reparented to Fork. The box and its children
	/// are set to layer 0 while carried.
	/// </summary>
	bool PickUpTheBox()
	{
		bool ret = Physics.BoxCast(Fork.TransformPoint(new Vector3(0, 1.5f, -3)), new Vector3(1.4f, 0.4f, 0.9f), transform.forward, out RaycastHit hit, transform.rotation, 1, BoxesLayer);

		if (!ret)
		{
			return false;
		}

		mBox = hit.transform;
		mBoxBox = mBox.GetComponent<Box>();

		if (mBox.parent.gameObject.layer == 8)
		{
			mBox.parent.GetComponent<Box>().RemoveChildBox(mBox);
		}

		mBox.SetParent(Fork);
		mBox.gameObject.layer = 0;

		ChildBoxes = mBox.GetComponent<Box>().ChildBoxes;
		for (int i = 0; i < ChildBoxes.Length; i++)
		{
			ChildBoxes[i].gameObject.layer = 0;
		}

		HasBox = true;

		return true;
	}

	/// <summary>
	/// Corner probes sit at plus or minus (HalfSize - 0.4), the centers of the unit cells at the
	/// footprint corners. For example, HalfSize x 1.4 and z 0.9 gives probes at x = ±1.0 and z =
	/// ±0.5, all 0.5 below the box.
	/// </summary>
	void LeaveTheBoxIfPossible()
	{
		if (!HasBox)
		{
			return;
		}

		Vector3 floorHalfSize = new Vector3(0.4f, 0.4f, 0.4f);

		Vector3 adjusted = mBoxBox.Type.HalfSize - floorHalfSize;

		// Above ground, the box is kept if no box lies under its footprint shrunk by 0.4 per side.
		if (liftPos != 0 && !Physics.CheckBox(mBox.TransformPoint(0, -0.5f, 0), adjusted, mBox.rotation, BoxesLayer))
		{
			return;
		}

		Transform parent = GameManager.Instance.BoxesParent;

		if (liftPos == 0)
		{
			// On the ground, all four corners must find floor, or the box stays on the fork.
			if (!Physics.CheckBox(mBox.TransformPoint(adjusted.x, -0.5f, adjusted.z), floorHalfSize, mBox.rotation, FloorLayer))
			{
				return;
			}

			if (!Physics.CheckBox(mBox.TransformPoint(adjusted.x, -0.5f, -adjusted.z), floorHalfSize, mBox.rotation, FloorLayer))
			{
				return;
			}

			if (!Physics.CheckBox(mBox.TransformPoint(-adjusted.x, -0.5f, adjusted.z), floorHalfSize, mBox.rotation, FloorLayer))
			{
				return;
			}

			if (!Physics.CheckBox(mBox.TransformPoint(-adjusted.x, -0.5f, -adjusted.z), floorHalfSize, mBox.rotation, FloorLayer))
			{
				return;
			}
		}
		else
		{
			// Each corner must touch a box, and the first hit at every corner must be the same
			// transform. The box then rests wholly on one supporter, which becomes its parent.
			Collider[] hits = Physics.OverlapBox(mBox.TransformPoint(adjusted.x, -0.5f, adjusted.z), floorHalfSize, mBox.rotation, BoxesLayer);

			if (hits.Length == 0)
			{
				return;
			}

			parent = hits[0].transform;

			hits = Physics.OverlapBox(mBox.TransformPoint(adjusted.x, -0.5f, -adjusted.z), floorHalfSize, mBox.rotation, BoxesLayer);

			if (hits.Length == 0)
			{
				return;
			}

			if (hits[0].transform != parent)
			{
				return;
			}

			hits = Physics.OverlapBox(mBox.TransformPoint(-adjusted.x, -0.5f, adjusted.z), floorHalfSize, mBox.rotation, BoxesLayer);

			if (hits.Length == 0)
			{
				return;
			}

			if (hits[0].transform != parent)
			{
				return;
			}

			hits = Physics.OverlapBox(mBox.TransformPoint(-adjusted.x, -0.5f, -adjusted.z), floorHalfSize, mBox.rotation, BoxesLayer);

			if (hits.Length == 0)
			{
				return;
			}

			if (hits[0].transform != parent)
			{
				return;
			}
		}
		
		// On the ground the parent stays GameManager.Instance.BoxesParent. Above ground, the
		// supporter also records the box through AddChildBox.
		mBox.SetParent(parent);
		if (liftPos != 0)
		{
			parent.GetComponent<Box>().AddChildBox(mBox);
		}

		HasBox = false;
		// Layer 8 is restored on the box and its children, the same value PickUpTheBox checks on a
		// parent. CheckEnd runs after each successful drop.
		mBox.gameObject.layer = 8;

		for (int i = 0; i < ChildBoxes.Length; i++)
		{
			ChildBoxes[i].gameObject.layer = 8;
		}

		mBox = null;

		GameManager.Instance.CheckEnd();
	}

	public void MoveForward()
	{
		// A request is refused while the opposite direction is active, so only one moving flag is
		// set at a time. Each accepted call adds to MenuManager's AdScore.
		if (MoveLock || movingBack)
		{
			return;
		}

		movingForth = true;

		MenuManager.Instance.AdScore++;
	}

	public void MoveBackward()
	{
		if (MoveLock || movingForth)
		{
			return;
		}

		movingBack = true;

		MenuManager.Instance.AdScore++;
	}

	public void StopMoving()
	{
		movingForth = false;
		movingBack = false;
		firstStep = true;
		// Clears both directions and rearms firstStep. Resetting nextMoveTime lets the next press
		// step without waiting out an old interval.
		nextMoveTime = Time.time;
	}

	public void TurnLeft()
	{
		if (MoveLock || turningRight)
		{
			return;
		}

		turningLeft = true;

		MenuManager.Instance.AdScore++;
	}

	public void TurnRight()
	{
		if (MoveLock || turningLeft)
		{
			return;
		}

		turningRight = true;

		MenuManager.Instance.AdScore++;
	}

	
	public void StopTurning()
	{
		turningLeft = false;
		turningRight = false;
		// Unlike the other Stop methods, this one leaves firstStep untouched, because turns use a
		// fixed 0.3 s interval.
		nextTurnTime = Time.time;
	}

	public void LiftUp()
	{
		if (MoveLock || liftingDown)
		{
			return;
		}

		liftingUp = true;

		MenuManager.Instance.AdScore++;
	}

	public void LiftDown()
	{
		if (MoveLock || liftingUp)
		{
			return;
		}

		liftingDown = true;

		MenuManager.Instance.AdScore++;
	}

	public void StopLifting()
	{
		liftingUp = false;
		liftingDown = false;
		firstStep = true;
		nextLiftTime = Time.time;
	}
}
