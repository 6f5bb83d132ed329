/*
 * Maps a distance along a polyline to positions on the friend racing background. The points are
 * stored in normalized background space and scaled by the background sprite's local scale to give
 * UI positions. Initialize measures the cumulative length of the scaled segments and stores each
 * point's share of the total. The lookups search that table for the segment holding a fraction and
 * interpolate inside it. World positions go through the background transform with its scale
 * briefly set to one, since the points already carry the scale.
 */
namespace Fenrivel.HUD.Friend {
	using System;
	using System.Diagnostics;
	using UnityEngine;

	[Serializable]
	public class FriendRacingTrack {

		[SerializeField]
		Transform _backgroundSpriteTransform;
		[SerializeField]
		Vector3[] _normalizePoints;

		/// <summary>
		/// This normalize distance corresponding to _normalizePoints
		/// </summary>
		Single[] _normalizeDistance;
		Boolean _isInitialize;

		/// <summary>
		/// Total UI-space length of the polyline, measured with the background scale as it was at
		/// Initialize; a later scale change is only picked up when Initialize runs again.
		/// </summary>
		public Single m_totalUIBackgroundDistance { get; private set; }

		public void Initialize() {
			// Expects at least one point, because entry 0 is written unconditionally.
			_normalizeDistance = new Single[_normalizePoints.Length];
			_isInitialize = true;
			m_totalUIBackgroundDistance = 0;
			_normalizeDistance[0] = 0;
			// Example: scaled points (0,0), (300,0) and (300,400) give cumulative lengths 0, 300
			// and 700.
			for( Int32 i = 1;i < _normalizeDistance.Length;i++ ) {
				Vector3 preBackgroundUIPos = GetBackgroundUIPos( i-1 );
				Vector3 currentBackgroundUIPos = GetBackgroundUIPos( i );
				m_totalUIBackgroundDistance = Vector3.Distance( preBackgroundUIPos,currentBackgroundUIPos ) + m_totalUIBackgroundDistance;
				_normalizeDistance[i] = m_totalUIBackgroundDistance;
			}

			// The example table becomes 0, 0.4286 and 1. With a zero total, such as a single
			// point, the table keeps its raw lengths, which are all zero.
			if( m_totalUIBackgroundDistance != 0 ) {
				for( Int32 i = 0;i < _normalizeDistance.Length;i++ ) {
					_normalizeDistance[i] = _normalizeDistance[i] / m_totalUIBackgroundDistance;
				}
			}
		}

		[Conditional("DEBUG")]
		void Assert() {
		}

		/// <summary>
		/// Converts a UI length to a fraction of the track; on a zero-length track it returns the
		/// first point.
		/// </summary>
		public Vector3 GetWorldPosUsingUIDistance( Single uiDistance ) {
			if( m_totalUIBackgroundDistance != 0 ) {
				return GetWorldPos( uiDistance / m_totalUIBackgroundDistance );
			} else {
				return GetWorldPos( 0 );
			}
		}
		public Vector3 GetBackgroundUIPosUsingUIDistance( Single uiDistance ) {
			if( m_totalUIBackgroundDistance != 0 ) {
				return GetBackgroundUIPos( uiDistance / m_totalUIBackgroundDistance );
			} else {
				return GetBackgroundUIPos( 0 );
			}
		}
		/// <summary>
		/// The fraction is clamped to 0..1, and the first table entry not below it ends the
		/// segment. Example with the table 0, 0.4286, 1 and a fraction of 0.7: the segment runs
		/// from point 1 to point 2, and percent is (0.7 - 0.4286) / 0.5714 = 0.475. A fraction of 0
		/// selects index 0 and returns the first point. The calls with i use the Int32 overload, so
		/// this does not recurse.
		/// </summary>
		public Vector3 GetBackgroundUIPos( Single normalizeDistance ) {
			normalizeDistance = Mathf.Clamp01( normalizeDistance );

			Int32 i = 0;
			for( Int32 j = 0;j < _normalizeDistance.Length;j++ ) {
				if( _normalizeDistance[j] >= normalizeDistance ) {
					i = j;
					break;
				}
			}
			if( i > 0 ) {
				Vector3 segmentStart = GetBackgroundUIPos( i-1 );
				Vector3 segmentEnd = GetBackgroundUIPos( i );
				Single percent = ( normalizeDistance - _normalizeDistance[i-1] ) / ( _normalizeDistance[i] - _normalizeDistance[i-1] );
				return Vector3.Lerp( segmentStart,segmentEnd,percent );
			} else {
				return GetBackgroundUIPos( i );
			}
		}
		/// <summary>
		/// Same search as GetBackgroundUIPos, but it interpolates between world positions using the
		/// UI-space fractions.
		/// </summary>
		public Vector3 GetWorldPos( Single normalizeDistance ) {
			normalizeDistance = Mathf.Clamp01( normalizeDistance );

			Int32 i = 0;
			for( Int32 j = 0;j < _normalizeDistance.Length;j++ ) {
				if( _normalizeDistance[j] >= normalizeDistance ) {
					i = j;
					break;
				}
			}
			if( i > 0 ) {
				Vector3 segmentStart = GetWorldPos( i-1 );
				Vector3 segmentEnd = GetWorldPos( i );
				Single percent = ( normalizeDistance - _normalizeDistance[i-1] ) / ( _normalizeDistance[i] - _normalizeDistance[i-1] );
				return Vector3.Lerp( segmentStart,segmentEnd,percent );
			} else {
				return GetWorldPos( i );
			}
		}
		public Vector3 GetBackgroundUIPos( Int32 index ) {
			return NormalizePosToBackgroundUIPos( _normalizePoints[index] );
		}
		public Vector3 GetNormalizePos( Int32 index ) {
			return _normalizePoints[index];
		}
		public Vector3 GetWorldPos( Int32 index ) {
			return NormalizePosToWorldPos( _normalizePoints[index] );
		}
		/// <summary>
		/// The scale is set to one around the inverse transform so that only position and rotation
		/// apply, and the original scale is restored before the background scale is divided out.
		/// </summary>
		public Vector3 WorldPosToNormalizePos( Vector3 worldPos ) {
			Vector3 originalBackgroundScale = _backgroundSpriteTransform.localScale;
			_backgroundSpriteTransform.localScale = Vector3.one;
			Vector3 backgroundUIPos = _backgroundSpriteTransform.InverseTransformPoint( worldPos );
			_backgroundSpriteTransform.localScale = originalBackgroundScale;
			return BackgroundUIPosToNormalizePos( backgroundUIPos );
		}
		public Vector3 NormalizePosToWorldPos( Vector3 normalizePos ) {
			Vector3 backgroundUIPos = NormalizePosToBackgroundUIPos( normalizePos );
			Vector3 originalBackgroundScale = _backgroundSpriteTransform.localScale;
			_backgroundSpriteTransform.localScale = Vector3.one;
			Vector3 worldPos = _backgroundSpriteTransform.TransformPoint( backgroundUIPos );
			_backgroundSpriteTransform.localScale = originalBackgroundScale;
			return worldPos;
		}
		public Vector3 NormalizePosToBackgroundUIPos( Vector3 normalizeBackgroundPos ) {
			return Vector3.Scale( normalizeBackgroundPos,_backgroundSpriteTransform.localScale );
		}
		public Vector3 BackgroundUIPosToNormalizePos( Vector3 backgroundPos ) {
			Vector3 inverseBackgroundScale = _backgroundSpriteTransform.localScale;
			// An axis with zero scale maps to 0 instead of dividing by zero.
			inverseBackgroundScale.x = inverseBackgroundScale.x != 0.0f ? 1.0f / inverseBackgroundScale.x : 0.0f;
			inverseBackgroundScale.y = inverseBackgroundScale.y != 0.0f ? 1.0f / inverseBackgroundScale.y : 0.0f;
			inverseBackgroundScale.z = inverseBackgroundScale.z != 0.0f ? 1.0f / inverseBackgroundScale.z : 0.0f;
			return Vector3.Scale( backgroundPos,inverseBackgroundScale );
		}
		public Single NormalizedDistanceToUIDistance( Single normalizeDistance ) {
			return Mathf.Clamp01( normalizeDistance ) * m_totalUIBackgroundDistance;
		}
		/// <summary>
		/// The result is clamped, so any UI length at or beyond the total maps to 1.
		/// </summary>
		public Single UIDistanceToNormalizedDistance( Single uiDistance ) {
			return Mathf.Clamp01( uiDistance / m_totalUIBackgroundDistance );
		}
	}
}
