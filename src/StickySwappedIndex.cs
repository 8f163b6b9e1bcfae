/*
 * Pairs a source index with the Symbol swapped in there.
 */
using Engine;

public class StickySwappedIndex
{
	public int Source;
	public Symbol SwappedSymbol;
}

