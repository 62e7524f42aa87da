/*
 * Defines Behavior Designer actions that each read or write one setting of a Rewired player input
 * behavior, which they reach through the Behavior property of the shared base action. Get tasks
 * copy a float setting into a shared float variable. Set tasks copy a shared bool, float or int
 * onto the behavior, and int values are cast to a Rewired enum type. Every DoUpdate first checks
 * Behavior for null and returns Failure without touching anything; otherwise it does its single
 * read or write and returns Success in the same call. OnReset in each task calls the base reset
 * before putting its own field back to zero or false.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Rewired.Integration.BehaviorDesigner {
	#region Get

	/// <summary>
	/// Reads the behavior's buttonLongPressTime into storeValue. The copy is made once per update,
	/// so later changes on the behavior are not seen until the task runs again.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Get Button Long Press Time")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorGetButtonLongPressTime : RewiredPlayerInputBehaviorBDAction {

		/// <summary>
		/// Marked required so the editor asks for a variable to receive the result; DoUpdate writes
		/// into it through Value.
		/// </summary>
		[RequiredField]
		[Tooltip("Store the result in a float variable.")]
		public global::BehaviorDesigner.Runtime.SharedFloat storeValue;

		public override void OnReset() {
			base.OnReset();
			// Assigning a float uses the shared type's implicit conversion, so the field becomes a
			// new shared value of 0 rather than staying linked to a variable picked in the editor.
			this.storeValue = 0f;
		}

		protected override TaskStatus DoUpdate() {
			// A missing behavior makes the task fail and leaves storeValue as it was, so a tree
			// can branch on that failure.
			if(this.Behavior == null) return TaskStatus.Failure;
			this.storeValue.Value = this.Behavior.buttonLongPressTime;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Same read pattern as the long press time task, but for buttonLongPressExpiresIn.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Get Button Long Press Expires In")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorGetButtonLongPressExpiresIn : RewiredPlayerInputBehaviorBDAction {

		[RequiredField]
		[Tooltip("Store the result in a float variable.")]
		public global::BehaviorDesigner.Runtime.SharedFloat storeValue;

		public override void OnReset() {
			base.OnReset();
			this.storeValue = 0f;
		}

		/// <summary>
		/// Returns Success as soon as the copy is made; the task never reports Running.
		/// </summary>
		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.storeValue.Value = this.Behavior.buttonLongPressExpiresIn;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Reads buttonDownBuffer into storeValue, or fails without writing when no behavior is
	/// available.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Get Button Down Buffer")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorGetButtonDownBuffer : RewiredPlayerInputBehaviorBDAction {

		[RequiredField]
		[Tooltip("Store the result in a float variable.")]
		public global::BehaviorDesigner.Runtime.SharedFloat storeValue;

		public override void OnReset() {
			base.OnReset();
			this.storeValue = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.storeValue.Value = this.Behavior.buttonDownBuffer;
			return TaskStatus.Success;
		}
	}

	#endregion

	#region Set

	/// <summary>
	/// First of the setters. Each one reverses the get pattern: it reads value.Value and writes it
	/// onto one behavior field, here digitalAxisSimulation.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Digital Axis Simulation")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetDigitalAxisSimulation : RewiredPlayerInputBehaviorBDAction {

		/// <summary>
		/// DoUpdate only reads this field; it is never written by the task.
		/// </summary>
		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedBool value;

		public override void OnReset() {
			base.OnReset();
			// Resets to false, so an unconfigured task turns the setting off when it runs.
			this.value = false;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			// The shared value is read at update time, so a variable changed elsewhere in the tree
			// since the last run is picked up.
			this.Behavior.digitalAxisSimulation = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes digitalAxisGravity. The float is passed through as is; nothing here clamps it, so
	/// zero or a negative number reaches the behavior unchanged.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Digital Axis Gravity")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetDigitalAxisGravity : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			// After a reset, running the task without configuring it writes a gravity of 0.
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.digitalAxisGravity = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes digitalAxisSensitivity from value, with no range check in this task.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Digital Axis Sensitivity")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetDigitalAxisSensitivity : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.digitalAxisSensitivity = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes the bool digitalAxisSnap; after a reset the task writes false.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Digital Axis Snap")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetDigitalAxisSnap : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedBool value;

		public override void OnReset() {
			base.OnReset();
			this.value = false;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.digitalAxisSnap = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes the bool digitalAxisInstantReverse from value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Digital Axis Instant Reverse")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetDigitalAxisInstantReverse : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedBool value;

		public override void OnReset() {
			base.OnReset();
			this.value = false;
		}

		protected override TaskStatus DoUpdate() {
			// Fails without writing when no behavior is available, which leaves the previous
			// setting in place.
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.digitalAxisInstantReverse = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes joystickAxisSensitivity from value. A reset task writes 0.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Joystick Axis Sensitivity")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetJoystickAxisSensitivity : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.joystickAxisSensitivity = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes customControllerAxisSensitivity from value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Custom Controller Axis Sensitivity")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetCustomControllerAxisSensitivity : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.customControllerAxisSensitivity = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes mouseXYAxisSensitivity from value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Mouse XY Axis Sensitivity")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetMouseXYAxisSensitivity : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.mouseXYAxisSensitivity = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes mouseOtherAxisSensitivity from value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Mouse Other Axis Sensitivity")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetMouseOtherAxisSensitivity : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.mouseOtherAxisSensitivity = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// The mode arrives as an int in a shared variable and DoUpdate casts it to MouseOtherAxisMode
	/// before writing it.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Mouse Other Axis Mode")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetMouseOtherAxisMode : RewiredPlayerInputBehaviorBDAction {

		/// <summary>
		/// Only read by DoUpdate. It must hold the underlying integer of a MouseOtherAxisMode
		/// member.
		/// </summary>
		[RequiredField]
		[Tooltip("Store the result in an int variable.")]
		public global::BehaviorDesigner.Runtime.SharedInt value;

		public override void OnReset() {
			base.OnReset();
			// The default 0 becomes whichever MouseOtherAxisMode member has the underlying value
			// 0, if one is defined.
			this.value = 0;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			// A C# enum cast does no range check. An int with no matching member, for example 99
			// when no member has that value, is still stored on the behavior.
			this.Behavior.mouseOtherAxisMode = (MouseOtherAxisMode)this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Like the mode setter above, but the int is cast to MouseXYAxisDeltaCalc and written to
	/// mouseXYAxisDeltaCalc.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Mouse XY Axis Delta Calc")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetMouseXYAxisDeltaCalc : RewiredPlayerInputBehaviorBDAction {

		[RequiredField]
		[Tooltip("Store the result in an int variable.")]
		public global::BehaviorDesigner.Runtime.SharedInt value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			// The cast accepts any int, so the shared variable has to carry a defined
			// MouseXYAxisDeltaCalc value for the setting to be meaningful.
			this.Behavior.mouseXYAxisDeltaCalc = (MouseXYAxisDeltaCalc)this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Casts the int in value to MouseXYAxisMode and writes it to mouseXYAxisMode.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Mouse XY Axis Mode")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetMouseXYAxisMode : RewiredPlayerInputBehaviorBDAction {

		[RequiredField]
		[Tooltip("Store the result in an int variable.")]
		public global::BehaviorDesigner.Runtime.SharedInt value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			// Same unchecked cast as the other enum setters; 0 after a reset becomes the member
			// whose underlying value is 0.
			this.Behavior.mouseXYAxisMode = (MouseXYAxisMode)this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes buttonDeadZone from value with no clamping, so any float given here reaches the
	/// behavior unchanged.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Button Dead Zone")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetButtonDeadZone : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.buttonDeadZone = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes buttonDoublePressSpeed from value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Button Double Press Speed")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetButtonDoublePressSpeed : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.buttonDoublePressSpeed = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes buttonShortPressTime from value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Button Short Press Time")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetButtonShortPressTime : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.buttonShortPressTime = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Writes buttonShortPressExpiresIn from value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Button Short Press Expires In")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetButtonShortPressExpiresIn : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.buttonShortPressExpiresIn = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Setter counterpart of the Get Button Long Press Time task; both use the buttonLongPressTime
	/// field.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Button Long Press Time")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetButtonLongPressTime : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			// When a get task later resolves the same behavior, it reads back the value written
			// here.
			this.Behavior.buttonLongPressTime = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Setter counterpart of the Get Button Long Press Expires In task, writing
	/// buttonLongPressExpiresIn.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Button Long Press Expires In")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetButtonLongPressExpiresIn : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			this.Behavior.buttonLongPressExpiresIn = this.value.Value;
			return TaskStatus.Success;
		}
	}

	/// <summary>
	/// Setter counterpart of the Get Button Down Buffer task. A set followed by a get on the same
	/// behavior reads back this value.
	/// </summary>
	[TaskCategory("Rewired/Player/InputBehaviors")]
	[TaskName("Player Input Behavior Set Button Down Buffer")]
	[TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
	public class RewiredPlayerInputBehaviorSetButtonDownBuffer : RewiredPlayerInputBehaviorBDAction {

		[Tooltip("Set the value.")]
		public global::BehaviorDesigner.Runtime.SharedFloat value;

		public override void OnReset() {
			base.OnReset();
			this.value = 0f;
		}

		protected override TaskStatus DoUpdate() {
			if(this.Behavior == null) return TaskStatus.Failure;
			// Written only after the null check above passes, so a failed run changes nothing on
			// any behavior.
			this.Behavior.buttonDownBuffer = this.value.Value;
			return TaskStatus.Success;
		}
	}

	#endregion
}
