/*
 * Views implementing it receive two queues of Resource winnings to show.
 */
using System.Collections.Generic;
using Engine;

public interface IPickRandomBonusView
{
	void InitWinnings(Queue<Resource> winnings, Queue<Resource> prepickedWinnings);
}

