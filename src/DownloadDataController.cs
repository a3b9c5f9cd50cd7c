/*
 * Keeps two keyed registries of singly linked lists. Orders are grouped by CreatorID and chained
 * through next in arrival order; tasks are grouped per id and chained through next in ascending
 * Priority. The register methods append to or insert into the chain for a key. The unregister
 * methods unlink one node by reference and drop the key when its chain becomes empty.
 * UnRegisterOrder also removes the whole task chain stored under the order's CreatorID.
 */
using System.Collections.Generic;
using UnityEngine;
using ObdaZa;

public class DownloadDataController : DataControllerBase
{
	/// <summary>
	/// Each key maps to the head of a chain; later orders with the same CreatorID are appended at
	/// the tail.
	/// </summary>
	public Dictionary<string, OrderBase> orderTree = new Dictionary<string, OrderBase>();

	protected Dictionary<string, TaskBase> tasks = new Dictionary<string, TaskBase>();

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void RegisterOrder(OrderBase order)
	{
		if (order == null)
		{
			return;
		}
		if (!orderTree.ContainsKey(order.CreatorID))
		{
			orderTree.Add(order.CreatorID, order);
		}
		else
		{
			OrderBase tmporder = orderTree[order.CreatorID];
			while (tmporder.next != null)
			{
				tmporder = tmporder.next;
			}
			tmporder.next = order;
		}
	}

	public void RegisterDownTask(string id, TaskBase task)
	{
		//增加（可能涉及排序）
		if (task == null)
		{
			Debug.LogError("add node = null");
			return;
		}
		if (!tasks.ContainsKey(id))
		{
			tasks.Add(id, task);
		}
		else
		{
			TaskBase tmptask = tasks[id];
			// Worked example with priorities 1→3→5: a new task of priority 3 goes after the
			// existing 3 and before 5, so equal priorities keep arrival order. A new task of
			// priority 0 becomes the head.
			if (tmptask.Priority > task.Priority)
			{
				task.next = tmptask;
				tasks[id] = task;
			}
			else
			{
				while (tmptask.next != null && tmptask.next.Priority <= task.Priority)
				{
					tmptask = tmptask.next;
				}

				if (tmptask.next != null)
				{
					// The remainder is linked behind the new task before it is attached, so no
					// tail is lost.
					task.next = tmptask.next;
				}
				tmptask.next = task;
			}
		}
	}

	public void UnRegisterOrder(OrderBase order)
	{
		//删除（可能涉及自我删除）
		if (order == null)
		{
			Debug.LogError("UnRegister DownloadInfo = null");
			return;
		}
		if (!orderTree.ContainsKey(order.CreatorID))
		{
			Debug.LogError("The DownloadInfo already has been UnRegister");
			return;
		}
		//删除任务
		if (tasks.ContainsKey(order.CreatorID))
		{
			TaskBase task = tasks[order.CreatorID];
			if (task.next != null)
			{
				task.next = null;
			}
			task = null;
			tasks.Remove(order.CreatorID);
		}

		OrderBase tmporder = orderTree[order.CreatorID];
		// A head order is replaced by its successor. Any other order is spliced out after walking
		// to its predecessor. An order not in the chain leaves the chain unchanged.
		if (tmporder == order)
		{
			//没有重复任务的队列,直接删除
			if (tmporder.next == null)
			{
				orderTree.Remove(order.CreatorID);
				order = null;
			}
			else
			{
				orderTree[order.CreatorID] = tmporder.next;
				tmporder.next = null;
			}
		}
		else
		{
			while (tmporder.next != null && tmporder.next != order)
			{
				tmporder = tmporder.next;
			}

			if (tmporder.next != null)
			{
				tmporder.next = order.next;
				order.next = null;
			}
			else
			{
				tmporder.next = null;
			}
		}
	}

	public void UnRegisterDownTask(string id, TaskBase task)
	{
		if (task == null)
		{
			Debug.LogError("add node = null");
			return;
		}
		if (!tasks.ContainsKey(id))
		{
			Debug.LogError("tasks not contains this id = " + id);
		}
		else
		{
			TaskBase tmptask = tasks[id];
			if (tmptask == task)
			{
				if (tmptask.next == null)
				{
					tasks.Remove(id);
					tmptask = null;
				}
				else
				{
					tasks[id] = tmptask.next;
					tmptask.next = null;
				}
			}
			else
			{
				// Same head-or-predecessor unlink as for orders, with tasks compared by reference.
				while (tmptask.next != null && tmptask.next != task)
				{
					tmptask = tmptask.next;
				}

				if (tmptask.next != null)
				{
					TaskBase temptask = tmptask.next;
					tmptask.next = tmptask.next.next;
					temptask.next = null;
				}
				else
				{
					tmptask.next = null;
				}
			}
		}
	}

	public void deleteAlldata()
	{
		List<string> templist = new List<string>(orderTree.Keys);
		// Keys are copied first because the loop removes entries from orderTree.
		for (ushort i = 0; i < templist.Count; i++)
		{
			string keyvalue = templist[i];
			orderTree[keyvalue].deleteself();
			UnRegisterOrder(orderTree[keyvalue]);
			orderTree.Remove(keyvalue);
		}
	}
}
