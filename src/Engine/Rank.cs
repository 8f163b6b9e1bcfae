/*
 * Card ranks valued by face: Two is 2, Ace is 14.
 */
namespace Engine
{
	public enum Rank { Two = 2, Three, Four, Five, Six, Seven, Eight, Nine, Ten, Jack, Queen, King, Ace }

}
