using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using pellaNo.Objects;

namespace pellaNo.Manager
{
	/// <summary>
	/// Runs command buffers: lists of commands read from a JSON text asset under Resources, a list
	/// of objects each with a "name" and an optional "params" object. One command is handled per
	/// frame. A buffer run with a callback hands its commands to that callback, otherwise to the
	/// controller set with SetController. A handler returning false keeps the buffer on the same
	/// command for the next frame.
	/// </summary>
	public class gtCommandBufferManager : gtStaticComponent<gtCommandBufferManager>
	{
		public delegate bool HandleCommandCB(gtCommand cmd);

		private gtCommandBufferController controller;
		private List<gtCommand> commands = new List<gtCommand>();
		private HandleCommandCB commandCallback;
		private int currentCommand;

		public void SetController<T>() where T : gtCommandBufferController, new()
		{
			controller = new T();
		}

		/// <summary>
		/// Loads the buffer from the text asset at the path and starts it, replacing a buffer still
		/// running. A missing or unreadable file is logged and nothing runs.
		/// </summary>
		public void RunCommandBuffer(string file, HandleCommandCB callback)
		{
			commands.Clear();
			currentCommand = 0;
			commandCallback = callback;

			TextAsset asset = Resources.Load<TextAsset>(file);
			if (asset == null)
			{
				gtLogger.LogError("managers", "Command buffer file not found: {0}", file);
				return;
			}

			List<object> list = Json.Deserialize(asset.text) as List<object>;
			if (list == null)
			{
				gtLogger.LogError("managers", "Command buffer file is not a JSON list: {0}", file);
				return;
			}

			for (int i = 0; i < list.Count; ++i)
			{
				Dictionary<string, object> entry = list[i] as Dictionary<string, object>;
				if (entry == null || !entry.ContainsKey("name"))
				{
					gtLogger.LogWarning("managers", "Command {0} in {1} has no name, skipped", i, file);
					continue;
				}

				Dictionary<string, object> parameters = null;
				if (entry.ContainsKey("params"))
				{
					parameters = entry["params"] as Dictionary<string, object>;
				}

				commands.Add(new gtCommand(Convert.ToString(entry["name"]), parameters));
			}
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();

			if (currentCommand >= commands.Count)
			{
				return;
			}

			gtCommand cmd = commands[currentCommand];
			bool done;
			if (commandCallback != null)
			{
				done = commandCallback(cmd);
			}
			else if (controller != null)
			{
				done = controller.HandleCommand(cmd);
			}
			else
			{
				gtLogger.LogWarning("managers", "No command buffer controller for command {0}", cmd.Name);
				done = true;
			}

			if (done)
			{
				++currentCommand;
			}
		}
	}
}
