using UnityEngine;

namespace Gamelogic.Extensions.Internal.KDTree
{
	/// <summary>
	/// Interface for a distance function, used by <see cref="KDTree2{T}"/> 
	/// </summary>
	public interface IDistanceFunction
	{
		float Distance(Vector2 p1, Vector2 p2);
		/// <summary>
		/// min and max are the lower and upper corners of the rectangle.
		/// </summary>
		float DistanceToRectangle(Vector2 point, Vector2 min, Vector2 max);
	}
}
