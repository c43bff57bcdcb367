/*
 * Mirrors the mesh texture horizontally once at start by replacing each UV u with 1 − u, so 0.25
 * becomes 0.75.
 */
using UnityEngine;

public class SphereMirror : MonoBehaviour
{
	void Start()
	{
		var mesh = transform.GetComponent<MeshFilter>().mesh;
		var UVs = mesh.uv;
		for ( int i = 0; i < UVs.Length; i++ )
		{
			UVs[ i ] = new Vector2( 1 - UVs[ i ].x, UVs[ i ].y );
		}
		transform.GetComponent<MeshFilter>().mesh.uv = UVs;
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
