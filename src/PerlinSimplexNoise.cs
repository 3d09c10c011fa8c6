using System;

// 3D simplex noise: smooth, about -1..1, the same value for the same point
public class PerlinSimplexNoise 
{
	private const float F3 = 1.0f/3.0f;
	private const float G3 = 1.0f/6.0f;
	private static readonly int[,] grad3 = {{1,1,0},{-1,1,0},{1,-1,0},{-1,-1,0},{1,0,1},{-1,0,1},{1,0,-1},{-1,0,-1},{0,1,1},{0,-1,1},{0,1,-1},{0,-1,-1}};

	public float noise(float x, float y, float z)
	{
		//Skew into the grid of simplices and find the cell's origin corner
		float s = (x + y + z)*F3;
		int i = (int)MathF.Floor(x + s);
		int j = (int)MathF.Floor(y + s);
		int k = (int)MathF.Floor(z + s);
		float t = (i + j + k)*G3;
		float x0 = x - (i - t);
		float y0 = y - (j - t);
		float z0 = z - (k - t);

		//Which of the six simplices in the cell: the second corner steps along the largest offset, the third along the two largest
		int i1 = (x0 >= y0 && x0 >= z0) ? 1 : 0;
		int j1 = (y0 > x0 && y0 >= z0) ? 1 : 0;
		int k1 = (z0 > x0 && z0 > y0) ? 1 : 0;
		int i2 = (x0 >= y0 || x0 >= z0) ? 1 : 0;
		int j2 = (y0 > x0 || y0 >= z0) ? 1 : 0;
		int k2 = (z0 > x0 || z0 > y0) ? 1 : 0;

		float n = Corner(i, j, k, x0, y0, z0);
		n += Corner(i + i1, j + j1, k + k1, x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3);
		n += Corner(i + i2, j + j2, k + k2, x0 - i2 + 2.0f*G3, y0 - j2 + 2.0f*G3, z0 - k2 + 2.0f*G3);
		n += Corner(i + 1, j + 1, k + 1, x0 - 1.0f + 3.0f*G3, y0 - 1.0f + 3.0f*G3, z0 - 1.0f + 3.0f*G3);
		return 32.0f*n;
	}

	//A corner's share: its hashed gradient dotted with the offset, fading out with distance
	private static float Corner(int i, int j, int k, float x, float y, float z)
	{
		float t = 0.6f - x*x - y*y - z*z;
		if(t < 0.0f)
		{
			return 0.0f;
		}
		int g = Hash(i, j, k)%12;
		t *= t;
		return t*t*(grad3[g, 0]*x + grad3[g, 1]*y + grad3[g, 2]*z);
	}

	private static int Hash(int i, int j, int k)
	{
		unchecked
		{
			int h = i*73856093 ^ j*19349663 ^ k*83492791;
			h ^= h >> 13;
			h *= 0x5bd1e995;
			h ^= h >> 15;
			return h & 0x7fffffff;
		}
	}
}
