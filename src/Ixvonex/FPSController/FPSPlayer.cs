using UnityEngine;

namespace Ixvonex.FPSController
{
	/// <summary>
	/// The player's parts that the other components read: its input, its data and its aim transform
	/// </summary>
	[RequireComponent(typeof(FPSInput))]
	public class FPSPlayer : MonoBehaviour
	{
		[Header("Properties")]
		[SerializeField] private FPSData data = null;
		[SerializeField] private Transform aimAxisYTransform = null;

		private FPSInput input = null;

		public FPSInput Input => input;
		public FPSData Data => data;
		public Transform AimAxisYTransform => aimAxisYTransform;

		private void Awake()
		{
			input = GetComponent<FPSInput>();
		}
	}
}
