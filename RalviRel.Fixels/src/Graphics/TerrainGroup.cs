/*
 * Collects one material's triangles into flat vertex and index lists, then copies them into device
 * buffers. Each added triangle or quad appends its own new vertices, so no vertex is shared
 * between calls, and its indices are offsets from the vertex count before the append. Anything
 * added after CreateBuffer is not in the returned buffer.
 */
using System.Collections.Generic;
using System.Linq;
using RalviRel.Algae.Graphics;

namespace RalviRel.Fixels.Graphics
{
	/// <summary>
	/// The vertices and triangles of one terrain material.
	/// </summary>
	public class TerrainGroup
	{
		List<TerrainVertex> vertices = new List<TerrainVertex>();
		List<TerrainTriangle> triangles = new List<TerrainTriangle>();

		public void AddTriangle( TerrainVertex a, TerrainVertex b, TerrainVertex c )
		{
			// The count before adding is the first new vertex's index; with 6 vertices already,
			// the triangle is (6, 7, 8).
			uint index = (uint) vertices.Count;
			vertices.Add( a );
			vertices.Add( b );
			vertices.Add( c );
			triangles.Add( new TerrainTriangle( index, index + 1, index + 2 ) );
		}

		/// <summary>
		/// Adds the triangles (topLeft, topRight, bottomLeft) and (topRight, bottomRight,
		/// bottomLeft), wound the other way round when flip is true.
		/// </summary>
		public void AddQuad( TerrainVertex topRight, TerrainVertex topLeft,
			TerrainVertex bottomRight, TerrainVertex bottomLeft, bool flip )
		{
			// Stored as topRight = index, topLeft = index + 1, bottomRight = index + 2, bottomLeft
			// = index + 3.
			uint index = (uint) vertices.Count;
			vertices.Add( topRight );
			vertices.Add( topLeft );
			vertices.Add( bottomRight );
			vertices.Add( bottomLeft );

			if ( flip )
			{
				triangles.Add( new TerrainTriangle( index + 1, index + 3, index ) );
				triangles.Add( new TerrainTriangle( index, index + 3, index + 2 ) );
			}
			else
			{
				triangles.Add( new TerrainTriangle( index + 1, index, index + 3 ) );
				triangles.Add( new TerrainTriangle( index, index + 2, index + 3 ) );
			}
		}

		public TerrainBuffer CreateBuffer( GraphicsDevice graphicsDevice )
		{
			VertexBuffer vertexBuffer = new VertexBuffer( graphicsDevice, TerrainVertex.VertexDeclaration.VertexSize * vertices.Count );
			vertexBuffer.SetData( vertices.ToArray() );

			// Each triangle becomes its three indices in order.
			uint[] indices = triangles.SelectMany( t => new[] { t.Index0, t.Index1, t.Index2 } ).ToArray();
			// Four bytes per uint index, so 2 triangles give 6 indices and 24 bytes.
			IndexBuffer indexBuffer = new IndexBuffer( graphicsDevice, indices.Length * 4 );
			indexBuffer.SetData( indices );

			return new TerrainBuffer( graphicsDevice, vertexBuffer, indexBuffer );
		}
	}
}
