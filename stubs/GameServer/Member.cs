// Stand-in for the game server's member records: per-member state that the commands change (public for tests).
using System.Collections.Generic;

namespace GameServer
{
	public class Animal
	{
		public int ano;		// BlockType value (101..160, 300, 301)
		public int upg;		// 0 = not owned
		public int slot = -1;	// -1 = not in a slot
	}

	public class Message
	{
		public int id;
		public long fsno;	// sender's member number
		public int ts;		// unix seconds sent
		public int type;	// 10 = clover request, otherwise a clover gift
	}

	public class Member
	{
		public long mno;
		public bool joined;	// false: a record that only holds messages sent before the member joined
		public int lev = 1, exp, coin, jewel, clover = 5, cloverts, fp, blev = 1, mlev, scnt = 1;
		public long dmtype = -1, dmcount = -1;
		public int dmts;
		public int f1, f2, f3, f4, f5;	// free items
		public bool review;	// addreview reward taken
		public List<Animal> animals = new List<Animal>();
		public List<Message> messages = new List<Message>();
		public Dictionary<long, int> sent = new Dictionary<long, int>();	// friend member number -> last clover sent (unix s)
		public List<string> invites = new List<string>();	// LINE mids invited
		public List<string> logs = new List<string>();	// addlog texts

		public ref int Free(int index)
		{
			switch (index)
			{
				case 0: return ref f1;
				case 1: return ref f2;
				case 2: return ref f3;
				case 3: return ref f4;
				default: return ref f5;
			}
		}

		public Animal GetAnimal(int ano)
		{
			foreach (Animal a in animals) if (a.ano == ano) return a;
			Animal n = new Animal { ano = ano };
			animals.Add(n);
			return n;
		}

		public Message FindMessage(int id)
		{
			foreach (Message m in messages) if (m.id == id) return m;
			return null;
		}

		public void ClearSlot(int slot)
		{
			if (slot < 0) return;
			foreach (Animal a in animals) if (a.slot == slot) a.slot = -1;
		}
	}
}
