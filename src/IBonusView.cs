/*
 * Contract for bonus views: they raise OnComplete when the bonus ends.
 */
using System;

public interface IBonusView
{
	event Action OnComplete;
}

