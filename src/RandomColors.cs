/*
 * Gives a mesh a vertical two-colour gradient that changes at random intervals, and on first load
 * fills the scene with randomly placed copies of itself.
 */
using UnityEngine;

public class RandomColors : MonoBehaviour
{
	Mesh mesh;
	Vector3[] vertices;
	Color[] colors;
	Color c1;
	Color c2;

	float timer;

	public int items = 100;

	static bool isSpawned;

	void Awake()
	{
		// MeshFilter.mesh gives each object its own mesh, so every copy recolours on its own.
		mesh = GetComponent<MeshFilter>().mesh;
		vertices = mesh.vertices;
		colors = new Color[vertices.Length];

		// The static flag lets only the first instance spawn; the clones also run Awake but find
		// the flag set.
		if (!isSpawned)
		{
			isSpawned = true;
			Vector3 pos = Vector3.zero;
			Vector3 scale = Vector3.one;
			for (int i = 0; i < items; i++)
			{
				pos.x = Random.Range(-10f, 10f);
				pos.y = Random.Range(-10f, 10f);

				// Z coord = from -10 to -5
				pos.z = Random.Range(-10.0f, -5.0f);
				scale.x = Random.Range(0.5f, 1.5f);
				scale.y = Random.Range(0.5f, 1.5f);

				GameObject item = Instantiate(gameObject, pos, Quaternion.identity);
				item.transform.localScale = scale;
			}
		}
	}

	void Update()
	{
		timer -= Time.deltaTime;
		if (timer < 0)
		{
			timer = Random.Range(0.5f, 2.0f);
			UpdateColors();
		}
	}

	void UpdateColors ()
	{
		GenerateNewColors();

		for (int i = 0; i < vertices.Length; i++)
		{
			// Color.Lerp clamps t to 0..1: a vertex at y -0.5 gets c1, one at y 0.5 a halfway mix,
			// and any at y 1 or above gets c2.
			colors[i] = Color.Lerp(c1, c2, vertices[i].y);
		}
		mesh.colors = colors;
	}

	void GenerateNewColors()
	{
		c1 = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
		c2 = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
	}
}
