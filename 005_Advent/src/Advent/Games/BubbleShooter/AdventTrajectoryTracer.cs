/*
 * Each frame, draws the predicted shot path from this object's position along its up axis. A
 * circle of bubbleRadius is cast against bubbles and a thin ray against walls. The path ends at
 * the first eligible bubble unless a wall is strictly nearer; in that case it reflects off the
 * wall and continues with the distance still left. Every segment between path points gets its own
 * pooled LineRenderer, and last frame's segments go back to the pool before new ones are taken.
 */
using System.Collections.Generic;
using DTT.BubbleShooter;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
	public class AdventTrajectoryTracer : MonoBehaviour
	{
		[SerializeField]
		private LayerMask bubbleLayer = -1;

		[SerializeField]
		private LayerMask wallLayer = -1;

		[SerializeField]
		private float maxLineDistance = 20f;

		[SerializeField]
		private float bubbleRadius = 0.3f;

		[SerializeField]
		private int maxBounces = 5;

		[SerializeField]
		private LineRenderer lineRendererPrefab;

		private List<LineRenderer> activeLineSegments = new List<LineRenderer>();

		private List<LineRenderer> pooledLineRenderers = new List<LineRenderer>();

		private void Update()
		{
			UpdateLineRendererWithBounces();
		}

		private void UpdateLineRendererWithBounces()
		{
			List<Vector3> list = new List<Vector3>();
			Vector2 origin = base.transform.position;
			Vector2 direction = base.transform.up;
			float remainingDistance = maxLineDistance;
			list.Add(origin);
			int bounce = 0;
			// With maxBounces 5 the loop runs at most six times. If every pass hits a wall, the
			// path ends at the last wall point with no final straight leg.
			while (bounce <= maxBounces && remainingDistance > 0.1f)
			{
				RaycastHit2D[] hits = Physics2D.CircleCastAll(origin, bubbleRadius, direction, remainingDistance, bubbleLayer);
				RaycastHit2D closestValidBubble = GetClosestValidBubble(hits);
				RaycastHit2D wallHit = Physics2D.Raycast(origin, direction, remainingDistance, wallLayer);
				bool hitBubble = closestValidBubble.collider != null;
				bool hitWall = wallHit.collider != null;
				if (hitBubble)
				{
					// On a tie the bubble wins. If the wall is strictly nearer, control falls
					// through to the wall branch below.
					if (!hitWall || closestValidBubble.distance <= wallHit.distance)
					{
						// The cast distance marks where the circle's center stops, so the end
						// point is the bubble's resting center and not the contact point on the
						// other bubble.
						Vector2 point = origin + direction * closestValidBubble.distance;
						list.Add(point);
						break;
					}
				}
				if (hitWall)
				{
					Vector2 point = wallHit.point;
					list.Add(point);
					direction = Vector2.Reflect(direction, wallHit.normal);
					// Starting the next cast slightly off the wall keeps it from hitting the same
					// wall again at distance zero.
					origin = point + wallHit.normal * 0.05f;
					// If 20 units remain and the wall is 7 away, the reflected leg may travel 13.
					remainingDistance -= wallHit.distance;
				}
				else
				{
					Vector2 point = origin + direction * remainingDistance;
					list.Add(point);
					break;
				}
				bounce++;
			}
			CreateLineSegments(list);
		}

		private void CreateLineSegments(List<Vector3> linePoints)
		{
			ReturnSegmentsToPool();
			// n points give n−1 segments, so a path with only the origin draws nothing.
			for (int i = 1; i < linePoints.Count; i++)
			{
				Vector3 startPosition = linePoints[i - 1];
				Vector3 endPosition = linePoints[i];
				LineRenderer pooledLineRenderer = GetPooledLineRenderer();
				pooledLineRenderer.positionCount = 2;
				pooledLineRenderer.SetPosition(0, startPosition);
				pooledLineRenderer.SetPosition(1, endPosition);
				pooledLineRenderer.gameObject.SetActive(value: true);
				activeLineSegments.Add(pooledLineRenderer);
			}
		}

		private LineRenderer GetPooledLineRenderer()
		{
			// Reused renderers are taken from the front of the pool. New ones are created as
			// children of this object, with tiled texturing.
			if (pooledLineRenderers.Count > 0)
			{
				LineRenderer result = pooledLineRenderers[0];
				pooledLineRenderers.RemoveAt(0);
				return result;
			}
			LineRenderer lineRenderer = Object.Instantiate(lineRendererPrefab, base.transform);
			lineRenderer.textureMode = LineTextureMode.Tile;
			return lineRenderer;
		}

		private void ReturnSegmentsToPool()
		{
			foreach (LineRenderer activeLineSegment in activeLineSegments)
			{
				// Renderers that have already been destroyed are dropped rather than pooled.
				if (activeLineSegment != null)
				{
					activeLineSegment.gameObject.SetActive(value: false);
					pooledLineRenderers.Add(activeLineSegment);
				}
			}
			activeLineSegments.Clear();
		}

		private void OnDestroy()
		{
			foreach (LineRenderer activeLineSegment in activeLineSegments)
			{
				if (activeLineSegment != null && activeLineSegment.material != null)
				{
					// Reading .material gives each renderer its own material instance, so those
					// instances are destroyed here for both active and pooled renderers.
					Object.DestroyImmediate(activeLineSegment.material);
				}
			}
			foreach (LineRenderer pooledLineRenderer in pooledLineRenderers)
			{
				if (pooledLineRenderer != null && pooledLineRenderer.material != null)
				{
					Object.DestroyImmediate(pooledLineRenderer.material);
				}
			}
		}

		/// <summary>
		/// Returns the nearest hit whose collider has a SpriteRenderer with a sprite and a disabled
		/// AdventBubbleMovement. If no hit qualifies, it returns a default hit with a null
		/// collider, which the caller reads as "no bubble".
		/// </summary>
		private RaycastHit2D GetClosestValidBubble(RaycastHit2D[] hits)
		{
			RaycastHit2D result = default(RaycastHit2D);
			float closestDistance = float.MaxValue;
			for (int i = 0; i < hits.Length; i++)
			{
				RaycastHit2D hit = hits[i];
				if (!(hit.collider == null))
				{
					SpriteRenderer component = hit.collider.GetComponent<SpriteRenderer>();
					if (!(component == null) && !(component.sprite == null) && !hit.collider.GetComponent<AdventBubbleMovement>().enabled && hit.distance < closestDistance)
					{
						closestDistance = hit.distance;
						result = hit;
					}
				}
			}
			return result;
		}
	}
}
