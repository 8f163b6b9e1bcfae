using System;
using System.Collections.Generic;
using Engine;

/// <summary>
/// A quest chain: the quests of one set, done in order. The current quest is the first one whose
/// reward is not collected yet.
/// </summary>
public class Achievement
{
	public string Set { get; set; }
	public List<Quest> SubQuests { get; set; }

	/// <summary>
	/// The current quest's counter rose (quests measured all-or-nothing report no progress).
	/// </summary>
	public event Action<Achievement> OnQuestProgress;

	/// <summary>
	/// The current quest reached its target; raised once, when its completion token is set.
	/// </summary>
	public event Action<Achievement> OnQuestComplete;

	private Quest lastQuest;
	private double lastCount;

	public Quest CurrentQuest(User user)
	{
		return SubQuests.Find(q => user.GetResource(q.GetCollectionToken()).Count < 1);
	}

	public bool IsComplete(User user)
	{
		return CurrentQuest(user) == null;
	}

	public void Update(User user)
	{
		Quest quest = CurrentQuest(user);
		if (quest == null)
		{
			return;
		}

		Resource completion = user.GetResource(quest.GetCompletionToken());
		double count = user.GetResource(quest.TrackedResource).Count;

		if (completion.Count < 1 && quest.IsCompleted(user))
		{
			completion.Count = 1;
			if (OnQuestComplete != null)
			{
				OnQuestComplete(this);
			}
		}
		else if (quest == lastQuest && count > lastCount && completion.Count < 1 && !quest.AllOrNothing)
		{
			if (OnQuestProgress != null)
			{
				OnQuestProgress(this);
			}
		}

		lastQuest = quest;
		lastCount = count;
	}
}
