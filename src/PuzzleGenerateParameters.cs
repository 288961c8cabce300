/*
 * Builds the random layout of one puzzle. The result has a grid of tile and hole cells, a colour
 * index per cell and, for word puzzles, a letter grid. create derives the grid and colour symmetry
 * types from the size, then draws Perlin origins, a scale and rotational parameters. Grid and
 * colours share those origins. It then runs makeGrid, makeColors and the word maker in that order.
 * makeGrid may reseed and call itself again, bounded by a static retry counter that create resets.
 * rotationalSymetrie feeds both the rotational grid and the rotational colouring.
 */
using UnityEngine;

public class PuzzleGenerateParameters
{
	/// <summary>
	/// Marks a grid cell as a hole; countTiles counts only cells equal to 0.
	/// </summary>
	private const int MAX_SHAPE_ID = 999999;
	private const int MAX_GRID = 999999;
	/// <summary>
	/// calculateGridComplexity checks neighbours only for cells below this value.
	/// </summary>
	private const int MAX_PRIORITY = 90;

	public int[,] grid;
	public int[,] colors;
	public char[,] words;
	public int size_x, size_y;
	
	private int gridSymetryType;
	private int staticSymetry;

	private int colorSymetryType;
	private int listMaterialCount;
	
	public bool useOneColorPerShape;
	
	private float gridScale, gridXorg, gridYorg;
	private float colorScale, colorXorg, colorYorg;
	private int n;
	private float alpha;
	private float frequency;
	
	/// <summary>
	/// Static and shared by every instance; create resets it, and makeGrid increments it on each
	/// regeneration.
	/// </summary>
	private static int maxGridRecreation;

	public PuzzleGenerateParameters() {
	}

	public static PuzzleGenerateParameters create(int size_x, int size_y, int listMaterialCount, bool isDemo, bool isWords) {
		
		// Resetting here gives each create call its own budget of 30 grid regenerations.
		maxGridRecreation = 0;

		PuzzleGenerateParameters param = new PuzzleGenerateParameters();
		
		param.size_x = size_x;
		param.size_y = size_y;
		param.listMaterialCount = listMaterialCount;
		
		param.gridScale = Random.Range(0.2f, 10);
		param.gridXorg = Random.Range(-1000f, 1000f);
		param.gridYorg = Random.Range(-1000f, 1000f);

		// Grid type from size: x > 15 gives 2; else x 8 or 16 gives 4, x 12 gives 2, x 6 or 10
		// gives 0; odd x with even y (e.g. 7 by 6) gives 1; 7 by 7 gives 3. For x > 15,
		// staticSymetry and colorSymetryType keep their default of 0.
		if(size_x>15) {
			param.gridSymetryType = 2;
		} else {
			if(size_x%2 == 0) {
				if(size_x%8 == 0) {
					param.gridSymetryType = 4;
                } else if(size_x%4 == 0) {
					param.gridSymetryType = 2;
				} else {
					param.gridSymetryType = 0;
				}
			} else if(size_y%2 == 0) {
				param.gridSymetryType = 1;
			} else {
				param.gridSymetryType = 3;	
			}
			
			param.staticSymetry = UnityEngine.Random.Range(0, 3);
	
			// For odd widths the integer range 1..2 always means rotational colouring. For even
			// widths, draws 0 and 1 become 0 (mirrored quadrants) and 2 and 3 become 3 (plain
			// Perlin).
			if(size_x%2 == 1)
				param.colorSymetryType = Random.Range(1, 3);
			else
			{
				param.colorSymetryType = Random.Range(0, 4);
				
				if(param.colorSymetryType<2)
					param.colorSymetryType = 0;
				else
					param.colorSymetryType = 3;
			}

			// Outside the demo, players whose top cleared level is 3 or less always get the
			// row-mirrored grid and rotational colours.
			if(!isDemo && StateManager.Instance.getTopLevelCleared()<=3) {
				param.colorSymetryType = 1;
				param.gridSymetryType = 1;
			}
		}

		param.colorScale = param.gridScale;
		param.colorXorg = param.gridXorg;
		param.colorYorg = param.gridYorg;
		
		// The integer n is in -4..4 and alpha in 0..π; both shape the pattern from
		// rotationalSymetrie.
		param.n = Random.Range(-4, 5);
		param.alpha = Random.Range(0.0f, Mathf.PI);
		param.frequency = Random.Range(0.6f, 5);
		
		if(param.colorSymetryType == 4)
			param.useOneColorPerShape = true;
		else
			param.useOneColorPerShape = false;
		
		param.makeGrid(isDemo, isWords);
		param.makeColors();
		
		if(isWords) {
			param.words = PuzzleGenerateWordMaker.make(param);
			// A failed word build makes create return null, so callers must check the result.
			if(param.words == null)
			{
				Debug.LogError("PuzzleGenerateWordMaker.make: param.words == null");
				return null;
			}
		}
		
		return param;
	}
	
	private static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
	{
		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);

		Color[] rpixels = result.GetPixels(0);
		float incX = 1.0f/targetWidth;
		float incY = 1.0f/targetHeight;
		
		for(int px=0; px<rpixels.Length; px++) {
			// Pixel px is sampled at ((px mod w) / w, floor(px / w) / h). With a 4 by 4 target, px
			// 5 samples at (0.25, 0.25).
			rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth), incY*Mathf.Floor((float)(px/targetWidth)));
		}
		
		result.SetPixels(rpixels, 0);
		result.Apply(); 
		return result;
	}
		
	private void colorFromPerlinNoise() {
		float w = this.colorScale / size_x;
		float h = this.colorScale / size_y;
		
		for(int i=0; i<size_x; i++) {
			for(int j=0; j<size_y; j++) {
				float x = this.colorXorg + i*w;
				float y = this.colorYorg + j*h;
				float sample = Mathf.PerlinNoise(x, y);
				
				// Truncation maps samples to 0..count-2 unless the noise reaches 1. With 5
				// materials, a sample of 0.6 gives 2.4, which becomes 2.
				colors[i, j] = (int)(sample * (listMaterialCount-1));
			}
		}		
	}
	
	private void colorFromTexture() {
		int id = Random.Range(0, 10);
		// The resource name is the string "10" followed by a random index from 0 to 9.
		Texture2D texture = (Texture2D)Resources.Load("10"+id, typeof(Texture2D));

		int lightColorID = UnityEngine.Random.Range(1, this.listMaterialCount);
		int darkColorID = 0;
		do {
			darkColorID = UnityEngine.Random.Range(0, this.listMaterialCount);
		} while(darkColorID == lightColorID);		
		
		// Three distinct IDs are needed, so this loop only ends when listMaterialCount is at least
		// 3.
		int frameColorID = 0;
		do {
			frameColorID = UnityEngine.Random.Range(0, this.listMaterialCount);
		} while(frameColorID == lightColorID || frameColorID == darkColorID);
		
		Texture2D scaledTexture = ScaleTexture(texture, size_x, size_y);
		Color[] pix = null;
		try	{
			pix = scaledTexture.GetPixels();
	
			for( int j=size_y-1; j>=0; j-- ) {
				for( int i=0; i<size_x; i++ ) {
					// The first and last columns always get the frame colour. Inner cells are dark
					// below a grayscale of 0.75 and light otherwise.
					if(i == 0 || i == size_x-1) {
						colors[ i, j ] = frameColorID;
					} else {
						// GetPixels is row-major, so cell (i, j) reads index i + j * size_x.
						float c = pix[ i + j*size_x ].grayscale;
		
						if(c<0.75f)
							colors[ i, j ] = darkColorID;
						else
							colors[ i, j ] = lightColorID;
					}
				}
			}
		} catch(UnityException e) {
			Debug.LogWarning("Error while reading the texture : "+e);	
		}
	}
	
	private void colorHorizontalVerticalSymmetrie() {
		// Each sample in the lower-left quadrant is copied to its three mirror cells. The blocks
		// below fill the middle column and row for odd sizes. When both sizes are odd, the centre
		// cell keeps the 0 it had after allocation.
		for( int i=0; i<size_x/2; i++ ) {
			for( int j=0; j<size_y/2; j++ ) {
				
				float perlx = this.colorXorg + (float)i / (float)size_x * colorScale;
				float perly = this.colorYorg + (float)j / (float)size_y * colorScale;
				int color = (int)(Mathf.PerlinNoise(perlx, perly) * (listMaterialCount-1));
				
				int ii = i;
				int jj = j;
				int k = size_x-1-i;
				int l = size_y-1-j;
				
				colors[ ii, jj ] = color;
				colors[ ii, l ] = color;
				colors[ k, jj ] = color;
				colors[ k, l ] = color;
			}
		}

		if(size_x%2 == 1) {
			int i = size_x/2;
			for( int j=0; j<size_y/2; j++ ) {

				float perlx = this.colorXorg + (float)i / (float)size_x * colorScale;
				float perly = this.colorYorg + (float)j / (float)size_y * colorScale;
				int color = (int)(Mathf.PerlinNoise(perlx, perly) * (listMaterialCount-1));

				int jj = j;
				int l = size_y-1-j;
				colors[ i, jj ] = color;
				colors[ i, l ] = color;
			}
		}
		
		if(size_y%2 == 1) {
			int j = size_y/2;
			for(int i=0; i<size_x/2; i++) {
				
				float perlx = this.colorXorg + (float)i / (float)size_x * colorScale;
				float perly = this.colorYorg + (float)j / (float)size_y * colorScale;
				int color = (int)(Mathf.PerlinNoise(perlx, perly) * (listMaterialCount-1));

				int ii = i;
				int k = size_x-1 - i;
				colors[ ii, j ] = color;
				colors[ k, j ] = color;
			}
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////

	private float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
	{
   		// Returns the angle from v1 to v2 around axis n, in degrees between -180 and 180.
   		return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg; 
	}
	
	private float[,] rotationalSymetrie() {
		
		float[,] mask = new float[ size_x, size_y ];
		
		for( int i=0; i<size_x; i++ ) {
			for( int j=0; j<size_y; j++ ) {

				// The offset takes x from j and y from i, measured from the integer centre. In an
				// 8 by 8 grid, cell (0, 0) gives (-4, -4), so r = 4 * 32 / 64 = 2.
				float vx = j - (float)(size_y/2);
				float vy = i - (float)(size_x/2);
				Vector3 v = new Vector3(vx, vy, 0);

				
				float x = 0, y = 0;
				
				if(v.sqrMagnitude > 0.000001f) {
				
					float r = 4*v.sqrMagnitude/(size_x*size_y);
					
					float theta = AngleSigned(v, new Vector3(1, 0, 0), new Vector3(0, 0, 1));
					
					// Maps theta from -180..180 degrees onto 0..2π radians.
					float psy = 180 + theta;
					psy /= 360;
					psy *= 2*Mathf.PI; 
			
					if(n != 2) {
						// n/2 in the exponent uses integer division while the angle uses n/2f. For
						// n = 3, that gives r^0 = 1 and an angle factor of 0.5.
						x = Mathf.Pow(r, (1-n/2)) * Mathf.Cos( (n/2f-1)*psy + alpha/2 );
						y = Mathf.Pow(r, (1-n/2)) * Mathf.Sin( (n/2f-1)*psy + alpha/2 );
					}
					else
					{
						x = r * Mathf.Cos(psy * Mathf.Tan(alpha/2));
						y = r * Mathf.Sin(psy * Mathf.Tan(alpha/2));
					}
				}
				
				// The centre cell keeps x = y = 0, so ux = 0 and uy = 0.5, giving a mask value of
				// 0.5.
				float ux = 1-(0.5f+0.5f*Mathf.Cos(frequency*x));
				float uy = 1-(0.5f+0.5f*Mathf.Sin(frequency*y));
	
				mask[ i, j ] = Mathf.Sqrt(ux*ux+uy*uy);
			}
		}
		
		return mask;
	}
	
	private void colorRotationalSymmetrie() {
		float[,] mask = this.rotationalSymetrie();
			
		float[] minmax = this.getMinMax(mask);
		float min = minmax[0],  max = minmax[1];
		float range = 1;
		
		// Divides by the value span only when it exceeds 0.01, to avoid near zero division; values
		// are shifted by min first, so indices run from 0 to count-1.
		if(max-min>0.01f)
			range = max-min;

		for( int i=0; i<size_x; i++ ) {
			for( int j=0; j<size_y; j++ ) {
				// With min 0.2, range 1.0 and 5 materials, a mask value of 0.7 gives 0.5 * 4 = 2.
				colors[ i, j ] = (int)((mask[ i, j ]-min) * (listMaterialCount-1)/range);
			}
		}
	}
	
	public void makeColors() {
		colors = new int[size_x, size_y];
		// Types 1 and 2 are rotational, 3 is Perlin, and 0 (or any other value) uses mirrored
		// quadrants.
		switch(colorSymetryType) {
			case 1: 
			case 2: 
				this.colorRotationalSymmetrie();
				break;
            case 3:
                this.colorFromPerlinNoise();
                break;
            default:
                this.colorHorizontalVerticalSymmetrie();
                break;
		}
	}
	
//////////////////////////////////////////////////////////////////////////

	private void gridHorizontalVerticalSymetrie(bool isWords) {
		int maxX = size_x/2;
		int maxY = size_y/2;
		
		if(isWords) {
			// For words, size_x 7 gives 1 + 2.75 = 3.75, which truncates to 3.
			maxX = (int)(1+((float)size_x-1.5f)/2.0f);
			if(maxX<0)
				maxX = 0;
		}
		
		for(int c=0; c<size_y; c++)
		{	
			float perlin_y = this.gridYorg + (float)c / (float)size_x * gridScale;
			float sample = Mathf.PerlinNoise(this.gridXorg, perlin_y);
	
			// Each row gets holes of the same noise-derived width from the left and right edges.
			// Rows are mirrored top to bottom, so the hole pattern has both symmetries.
			int limW = (int)(sample*maxX);
			
			for(int d=0; d<limW; d++)
			{
				int i = d;
				int j = c;
				int ii = size_x-1-d;
				int jj = size_y-1-c;

				grid[ i, j ] = MAX_SHAPE_ID;
				grid[ i, jj ] = MAX_SHAPE_ID;
				grid[ ii, j ] = MAX_SHAPE_ID;
				grid[ ii, jj ] = MAX_SHAPE_ID;
			}
		}	
		
		for(int c=0; c<size_x; c++)
		{
			float perlin_x = this.gridXorg + (float)c / (float)size_x * gridScale;
			float sample = Mathf.PerlinNoise(perlin_x, this.gridYorg);
			
			// The second pass cuts bands from the top and bottom of each column, mirrored left to
			// right.
			int limH = (int)(sample*maxY);
			
			for(int d=0; d<limH; d++)
			{
				int i = c;
				int j = d;
				int ii = size_x-1-c;
				int jj = size_y-1-d;

				grid[ i, j ] = MAX_SHAPE_ID;
				grid[ i, jj ] = MAX_SHAPE_ID;
				grid[ ii, j ] = MAX_SHAPE_ID;
				grid[ ii, jj ] = MAX_SHAPE_ID;
			}
		}	
	}
	
	private void gridVerticalSymetrie(bool isWords) {
		
		int maxY = size_y/2;
		
		if(isWords) {
			// For words the cap is about half the height, as maxX is about half the width.
			maxY = (int)(1+((float)size_y-1.5f)/2.0f);
			if(maxY<0)
				maxY = 0;
		}
		
		float w = this.gridScale / size_x;

		
		for(int c=0; c<size_x; c++)
		{
			float perlin_x = this.gridXorg + c * w;
			float sample = Mathf.PerlinNoise(perlin_x, this.gridYorg);
			
			// Each column loses limH cells at the top and at the bottom. Column c and column
			// size_x-1-c get the same depth.
			int limH = (int)(sample * maxY);
			
			for(int d=0; d<limH; d++)
			{
				int i = c;
				int j = d;
				int ii = size_x-1-c;
				int jj = size_y-1-d;

				grid[ i, j ] = MAX_SHAPE_ID;
				grid[ i, jj ] = MAX_SHAPE_ID;
				grid[ ii, j ] = MAX_SHAPE_ID;
				grid[ ii, jj ] = MAX_SHAPE_ID;
			
			}
		}
	}
	
	private void gridHorizontalSymetrie(bool isWords) {
	
		int maxX = size_x/2;
		
		if(isWords) {
			maxX = (int)(1+((float)size_x-1.5f)/2.0f);
			if(maxX<0)
				maxX = 0;
		}

		float h = this.gridScale / size_y;

		for(int c=0; c<size_y; c++)
		{		
			float perlin_y = this.gridYorg + c * h;
			float sample = Mathf.PerlinNoise(this.gridXorg, perlin_y);
			
			// Only left and right bands are cut, with the same width on both sides of each row.
			int limW = (int)(sample*maxX);

			for(int d=0; d<limW; d++)
			{
				grid[ d, c ] = MAX_SHAPE_ID;
				grid[ size_x-1 - d, c ] = MAX_SHAPE_ID;
			}
		}
	}
		
	
	private float[] getMinMax(float[,] m) {
		float min = float.MaxValue;
		// max starts at 0, so this assumes non-negative values, as the mask from
		// rotationalSymetrie has.
		float max = 0;
		
		for(int i=0; i<size_x; i++) {
			for(int j=0; j<size_y; j++) {
				if( m[i, j] < min )
					min = m[i, j];
				
				if( m[i, j] > max )
					max = m[i, j];
			}
		}
		
		float[] ret = new float[2];
		ret[0] = min;
		ret[1] = max;
		
		return ret;
	}
	
	private void gridRotationalSymetrie() {
		float[,] scores = this.rotationalSymetrie();
		
		float[] minmax = this.getMinMax(scores);
		float min = minmax[0],  max = minmax[1];

		int gridNbWhite = 0;
		
		for(int i=0; i<size_x; i++) {
			for(int j=0; j<size_y; j++) {
				// Cells in the lowest 10% of the score span become holes. If the span is at most
				// 1e-6, every cell stays a tile.
				if(max-min>0.000001 && scores[ i, j ] - min < 0.1f*(max-min)) {
					grid[ i, j ] = MAX_SHAPE_ID;
					gridNbWhite++;
				}
				else
					grid[ i, j ] = 0;
			}
		}
		
		// When holes outnumber half the cells, the pattern is inverted. In an 8 by 8 grid, 40
		// holes exceed 32 and become 24 holes.
		if(gridNbWhite > size_x*size_y/2) {
			for(int i=0; i<size_x; i++) {
				for(int j=0; j<size_y; j++) {
					if(grid[ i, j ] == MAX_SHAPE_ID)
						grid[ i, j ] = 0;
					else
						grid[ i, j ] = MAX_SHAPE_ID;
				}
			}
		}
	}
	
	public void makeGrid(bool isDemo, bool isWords) {
		grid = new int[size_x, size_y];
        switch (gridSymetryType) {
            case 1:
                gridHorizontalSymetrie(isWords);
                break;
            case 2:
                gridVerticalSymetrie(isWords);
                break; 
            case 3:
                gridRotationalSymetrie();
                break;    
            case 4:
                gridHorizontalVerticalSymetrie(isWords);
                break;
            default:
                gridHorizontalVerticalSymetrie(isWords);
                break;
        }

		// This counts the cells left as 0 after the symmetry pass.
		int nbtiles = countTiles();
		
		int nbstatic = nbtiles / 16;
		
		int symlevel = 1;
		switch(staticSymetry){
		case 1:
			symlevel = 2;
			break;
		case 2:
			symlevel = 4;
			break;
		}
		
		// Tiles / 16 split by the mirror count: 48 tiles with staticSymetry 2 give 3 / 4 = 0.
		nbstatic = nbstatic / symlevel;

		if(!isDemo) {

			int complexity = this.calculateGridComplexity();
			if(complexity == 0 || complexity > 10) {
				Debug.LogError("complexity MAKE NEW GRID");
				
				// Reseeding both grid and colour origins means makeColors, which runs after this,
				// uses the new values. gridSymetryType is not redrawn.
				gridScale = Random.Range(0.2f, 10);
				gridXorg = Random.Range(-1000f, 1000f);
				gridYorg = Random.Range(-1000f, 1000f);
		
				colorScale = gridScale;
				colorXorg = gridXorg;
				colorYorg = gridYorg;
		
				n = Random.Range(-4, 5);
				alpha = Random.Range(0.0f, Mathf.PI);
				frequency = Random.Range(0.6f, 5);
				
				maxGridRecreation++;
				if(maxGridRecreation > 30) {
					Debug.LogWarning("maxGridRecreation above 30...");
					Debug.LogWarning("I do not find a good puzzle");
					// After 30 regenerations it gives up and keeps whatever grid was last built.
					return;
				}
				
				// The retry is recursive; when it returns, this frame also ends, so the last grid
				// built is the one kept.
				makeGrid(isDemo, isWords);
			}
		}
	}
	
	private int calculateGridComplexity() {
		
		Vector4 kmax = Vector4.zero;
		
		int maxTilesInRow = 0;
		int maxTilesInColumn = 0;
		
		
		// For each column index i this counts non-hole cells; the largest count ends up in
		// maxTilesInColumn. kmax keeps the largest set of equal neighbours found among cells below
		// MAX_PRIORITY.
		for(int i=0; i<size_x; i++) {
			int nbinline = 0;
			for(int j=0; j<size_y; j++) {
				int current = grid[i, j];
				if(current < MAX_SHAPE_ID)
					nbinline++;
				
				if(current < MAX_PRIORITY) {
					Vector4 k = Vector4.zero;
					if((i+1) < size_x && grid[i+1, j] == current )
						k.x += 1;
					if((j+1) < size_y && grid[i, j+1] == current )
						k.y += 1;
					if((i-1) >= 0 && grid[i-1, j] == current )
						k.z += 1;
					if((j-1) >= 0 && grid[i, j-1] == current )
						k.w += 1;
					
					if( kmax.magnitude < k.magnitude ) {
						kmax = k;
					}
				}
			}
			
			if(maxTilesInColumn < nbinline)
				maxTilesInColumn = nbinline;
		}
		
		for(int j=0; j<size_y; j++) {
			int nbinline = 0;
			for(int i=0; i<size_x; i++) {
				int current = grid[i, j];
				if(current < MAX_SHAPE_ID)
					nbinline++;
			}
			
			if(maxTilesInRow < nbinline)
				maxTilesInRow = nbinline;
		}
	
		// In grids with a side of 7 or less, there must be a fully filled row and a fully filled
		// column. For example, a 6 by 6 grid whose rows all have an edge hole returns 0.
		if(size_x <= 7 || size_y <= 7) {
			if(maxTilesInRow < size_x || maxTilesInColumn < size_y)
				return 0;
		}

		// Returns 1 only if some cell below MAX_PRIORITY has at least one neighbour with the same
		// value.
		if(kmax == Vector4.zero)
			return 0;
		else
			return 1;
	}
	
	private int countTiles() {
		int ret = 0;
		
		for(int i=0; i<size_x; i++) {
			for(int j=0; j<size_y; j++) {		
				if(grid[i, j] == 0)
					ret++;
			}
		}
		
		return ret;
	}
		
	
	private void prepareRandomStaticBlocks(int staticSymetry, int nbStatics) {
		for(int i=0; i<nbStatics; i++) {
			int randGridX = UnityEngine.Random.Range(0, size_x);
			int randGridY = UnityEngine.Random.Range(0, size_y);
	
			switch(staticSymetry) {
				case 1:
					// Finding a cell already at MAX_GRID steps the loop counter back, so extra
					// draws are made. Otherwise the cell, and its mirrors for types 1 and 2, are
					// set to MAX_GRID + 1.
					if(grid[ randGridX, randGridY ] == MAX_GRID)
						i-=2;
					else {
						grid[ randGridX, randGridY ] = MAX_GRID+1;
						grid[ size_x-1-randGridX, randGridY ] = MAX_GRID+1;
					}
					
					break;
				case 2:
					if(grid[ randGridX, randGridY ] == MAX_GRID)
						i-=4;
					else
					{
						int i1 = randGridX;
						int j1 = randGridY;
						int i2 = size_x-1-randGridX;
						int j2 = size_y-1-randGridY;

						grid[ i1, j1 ] = MAX_GRID+1;
						grid[ i1, j2 ] = MAX_GRID+1;
						grid[ i2, j1 ] = MAX_GRID+1;
						grid[ i2, j2 ] = MAX_GRID+1;
					}
					
					break;
				default:
					if(grid[ randGridX, randGridY ] == MAX_GRID)
						i--;
					else
						grid[ randGridX, randGridY ] = MAX_GRID+1;	

					break;
			}
		}
	}
}
