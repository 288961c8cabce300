/*
 * Builds a grid of letters for a word puzzle by filling each row with one dictionary word whose
 * length equals that row's count of usable cells. The word lists are loaded from text resources on
 * the first call to make, one list per length from 3 to 13. They are kept in static fields shared
 * by all calls, and dict gathers them into a single list. make reads the shape grid from the
 * parameters, picks a random word for each row, and writes its letters into the usable cells in
 * order, leaving blanks elsewhere. generateWordList builds the per-length lists from a
 * word-frequency resource, drops entries found in a second resource, and writes each length's
 * words to its own text file.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System;

public class PuzzleGenerateWordMaker {

	/// <summary>
	/// Holds every loaded word of every length, ordered by length from 3 to 13; initAll fills it,
	/// and it is public so other code can read it.
	/// </summary>
	public static List<string> dict;
	/// <summary>
	/// Each myDictionaryN holds the lines of the resource dictN, meant as words of N letters; make
	/// draws from the list whose N equals a row's cell count.
	/// </summary>
	private static List<string> myDictionary3;
	private static List<string> myDictionary4;
	private static List<string> myDictionary5;
	private static List<string> myDictionary6;
	private static List<string> myDictionary7;
	private static List<string> myDictionary8;
	private static List<string> myDictionary9;
	private static List<string> myDictionary10;
	private static List<string> myDictionary11;
	private static List<string> myDictionary12;
	private static List<string> myDictionary13;


	// Creates a static word dictionary
	static void initAll()
	{
		myDictionary3 = new List<string> ();
		myDictionary4 = new List<string> ();
		myDictionary5 = new List<string> ();
		myDictionary6 = new List<string> ();
		myDictionary7 = new List<string> ();
		myDictionary8 = new List<string> ();
		myDictionary9 = new List<string> ();
		myDictionary10 = new List<string> ();
		myDictionary11 = new List<string> ();
		myDictionary12 = new List<string> ();
		myDictionary13 = new List<string> ();

		// Each resource is split on the newline character, so a file ending in a newline adds one
		// empty entry; make's length check never accepts such an entry.
		TextAsset fileData = Resources.Load ("dict3", typeof(TextAsset)) as TextAsset;
		myDictionary3.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict4", typeof(TextAsset)) as TextAsset;
		myDictionary4.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict5", typeof(TextAsset)) as TextAsset;
		myDictionary5.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict6", typeof(TextAsset)) as TextAsset;
		myDictionary6.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict7", typeof(TextAsset)) as TextAsset;
		myDictionary7.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict8", typeof(TextAsset)) as TextAsset;
		myDictionary8.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict9", typeof(TextAsset)) as TextAsset;
		myDictionary9.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict10", typeof(TextAsset)) as TextAsset;
		myDictionary10.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict11", typeof(TextAsset)) as TextAsset;
		myDictionary11.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict12", typeof(TextAsset)) as TextAsset;
		myDictionary12.AddRange (fileData.text.Split ("\n" [0]));
		fileData = Resources.Load ("dict13", typeof(TextAsset)) as TextAsset;
		myDictionary13.AddRange (fileData.text.Split ("\n" [0]));

		// dict is a separate list that receives the entries, so later additions to a per-length
		// list do not appear in it.
		dict = new List<string>();
		dict.AddRange(myDictionary3);
		dict.AddRange(myDictionary4);
		dict.AddRange(myDictionary5);
		dict.AddRange(myDictionary6);
		dict.AddRange(myDictionary7);
		dict.AddRange(myDictionary8);
		dict.AddRange(myDictionary9);
		dict.AddRange(myDictionary10);
		dict.AddRange(myDictionary11);
		dict.AddRange(myDictionary12);
		dict.AddRange(myDictionary13);
	}
	

	/// Places the words into the grid where words should be placed based on the parameters of the puzzle.
	// The lines of the grid must contain words. Each are mixed letters forming words
	public static char[,] make(PuzzleGenerateParameters param)
	{
		int grid_size_x = param.size_x;
		int grid_size_y = param.size_y;

		// myDictionary3 serves as the loaded flag for all the lists, since initAll creates and
		// fills them together.
		if (myDictionary3 == null) {
			initAll();
		}

		// Indexed [x, y] like param.grid, so each row is letters[*, line_num].
		char[,] letters = new char[grid_size_x, grid_size_y];
			
		// We process each line of the grid independently. 
		for(int line_num=0; line_num<grid_size_y; line_num++)
		{

			// Check that there are spots available in each line. At least three, at most thirteen.
			int length=0;
			// A cell is usable when its value in param.grid is below MAX_NB_SHAPES; larger values
			// mark cells that stay blank.
			for(int i=0; i<grid_size_x; i++){
				if(param.grid[i,line_num]<PuzzleGenerate.MAX_NB_SHAPES){
					length++;
				}
			}
			// One bad row aborts the whole grid, so the caller gets null rather than a partly
			// filled array.
			if(length < 3 || length > 13){
				Debug.LogError("The grid has a row < 3 bad for word. return null.");
				return null;
			}

			// We now find a word that fits the grid.
			string newlyFoundWord = null;
			// The length-3 list is the starting value, so case 3 needs no branch; the range check
			// above keeps length between 3 and 13.
			List<string> myDictToUse = PuzzleGenerateWordMaker.myDictionary3;
			switch (length) {
			case 4:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary4;
				break;
			case 5:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary5;
				break;
			case 6:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary6;
				break;
			case 7:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary7;
				break;
			case 8:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary8;
				break;
			case 9:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary9;
				break;
			case 10:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary10;
				break;
			case 11:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary11;
				break;
			case 12:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary12;
				break;
			case 13:
				myDictToUse = PuzzleGenerateWordMaker.myDictionary13;
				break;
			default:
				break;
			}

			// Draws random entries until one has exactly the row's length, giving up after 101
			// draws, once timeout falls below zero; Random.Range with int arguments excludes its
			// upper bound, so every index drawn is valid.
			int timeout = 100;
			do{
				newlyFoundWord = myDictToUse[UnityEngine.Random.Range(0,myDictToUse.Count)];
				timeout--;
			} while(newlyFoundWord.Length != length && timeout>=0);
			// When the draws run out, newlyFoundWord still holds the last pick, whatever its
			// length.
			if(timeout<0){
				Debug.LogWarning("initWords infinite loop exiting");
			}
			char[] wordChars = newlyFoundWord.ToCharArray();
			int count=0;
			// Suppose a row has six cells and only the third holds MAX_NB_SHAPES or more: length
			// is 5, and the word apple fills the row as a, p, blank, p, l, e, with count walking
			// the word while i walks the row.
			for(int i=0; i<grid_size_x; i++){
				if(param.grid[i,line_num]<PuzzleGenerate.MAX_NB_SHAPES){ // A word can cross an empty slot, because words are further separated.
					letters[i,line_num]=wordChars[count];
					count++;
				}else{
					letters[i,line_num]=' ';
				}
			}
		}
		
		return letters;
	}

	/// <summary>
	/// Adds to the existing per-length lists, so initAll must have created them first; it does not
	/// clear them, so words already loaded stay in.
	/// </summary>
	private void generateWordList()
	{
		// Each bad-word line is cut at its first space and only the part before it is kept, so the
		// check below compares against that first token.
		TextAsset fileDataWholeDictionary = Resources.Load ("badwords", typeof(TextAsset)) as TextAsset;
		string[] myDictionaryWholeBad = fileDataWholeDictionary.text.Split ("\n" [0]);
		Debug.Log ("LISTING BAD");
		for(int i=0; i<myDictionaryWholeBad.Length; i++){
			string bad = myDictionaryWholeBad[i];
			myDictionaryWholeBad[i] = bad.Split(" - "[0]).ElementAt(0);
			Debug.Log (myDictionaryWholeBad[i]);
		}
		Debug.Log ("CREATE DICT");
		fileDataWholeDictionary = Resources.Load ("most_frequent_words_10000", typeof(TextAsset)) as TextAsset;
		string[] myDictionaryWhole = fileDataWholeDictionary.text.Split ("\n" [0]);
		// Words are sorted into lists by length; entries that are empty, longer than 14 characters
		// or equal to a bad-word token are skipped, and a length of 14 or below 3 falls to default
		// and is dropped too.
		foreach (string potentialWord in myDictionaryWhole) {
			if (potentialWord.Length == 0){
				continue;
			}else if(potentialWord.Length > 14){
				Debug.Log(potentialWord+" is too long! excluded");
				continue;
			}else if(myDictionaryWholeBad.Contains(potentialWord)){
				Debug.Log(potentialWord+" is a bad word! excluded");
				continue;
			}else{
				switch(potentialWord.Length){
				case 3:
					myDictionary3.Add(potentialWord);
					break;
				case 4:
					myDictionary4.Add(potentialWord);
					break;
				case 5:
					myDictionary5.Add(potentialWord);
					break;
				case 6:
					myDictionary6.Add(potentialWord);
					break;
				case 7:
					myDictionary7.Add(potentialWord);
					break;
				case 8:
					myDictionary8.Add(potentialWord);
					break;
				case 9:
					myDictionary9.Add(potentialWord);
					break;
				case 10:
					myDictionary10.Add(potentialWord);
					break;
				case 11:
					myDictionary11.Add(potentialWord);
					break;
				case 12:
					myDictionary12.Add(potentialWord);
					break;
				case 13:
					myDictionary13.Add(potentialWord);
					break;
				default:
					continue;
				}
			}
		}

		// Write answer to files
		StreamWriter writer = new StreamWriter("/Users/raldevio/dict3.txt"); 
		// Each list goes to its own file, one word per line, and each writer is closed before the
		// next file is opened so its output is flushed.
		foreach (string s in PuzzleGenerateWordMaker.myDictionary3)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict4.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary4)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict5.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary5)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict6.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary6)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict7.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary7)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict8.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary8)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict9.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary9)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict10.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary10)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict11.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary11)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict12.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary12)
		{
			writer.WriteLine(s);
		}
		writer.Close();

		writer = new StreamWriter("/Users/raldevio/dict13.txt"); 
		foreach (string s in PuzzleGenerateWordMaker.myDictionary13)
		{
			writer.WriteLine(s);
		}
		writer.Close();
	}

}
