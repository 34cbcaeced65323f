// Stand-in for Yarn Spinner's DialogueRunner (Yarn.Unity). It reads the nodes of the Yarn texts
// added to it and hands the lines of the start node, one at a time, to the dialogue view.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yarn.Unity
{
    /// <summary>
    /// What the runner knows of the project's dialogue UI.
    /// </summary>
    public interface IDialogueView
    {
        void RunLine(string line, Action onLineFinished);

        void DialogueComplete();
    }

    public class DialogueRunner : MonoBehaviour
    {
        public string startNode = "Start";

        private readonly Dictionary<string, List<string>> nodes = new Dictionary<string, List<string>>();
        private IDialogueView view;
        private List<string> lines;
        private int next;
        private int run;

        /// <summary>
        /// Reads the nodes: header lines (`title: Name`), `---`, body lines, `===`. Blank lines,
        /// `//` comments and `<<commands>>` are skipped; a later node of the same title replaces
        /// the earlier one.
        /// </summary>
        public void AddScript(TextAsset script)
        {
            string title = null;
            List<string> body = null;
            foreach (var raw in script.text.Split('\n'))
            {
                var line = raw.Trim();
                if (body == null)
                {
                    if (line.StartsWith("title:"))
                    {
                        title = line.Substring(6).Trim();
                    }
                    else if (line == "---")
                    {
                        body = new List<string>();
                    }
                }
                else if (line == "===")
                {
                    if (title != null)
                    {
                        nodes[title] = body;
                    }
                    title = null;
                    body = null;
                }
                else if (line.Length > 0 && !line.StartsWith("//") && !line.StartsWith("<<"))
                {
                    body.Add(line);
                }
            }
        }

        /// <summary>
        /// Finds the first IDialogueView on a live active object and runs startNode on it. An
        /// unknown node logs an error and completes the dialogue at once.
        /// </summary>
        public void StartDialogue()
        {
            view = null;
            foreach (var go in GameObject.All.ToArray())
            {
                if (go.activeInHierarchy && go.GetComponents<IDialogueView>().Length > 0)
                {
                    view = go.GetComponents<IDialogueView>()[0];
                    break;
                }
            }
            if (view == null)
            {
                Debug.LogError("DialogueRunner: no dialogue view");
                return;
            }

            run++;
            next = 0;
            if (startNode == null || !nodes.TryGetValue(startNode, out lines))
            {
                Debug.LogError("DialogueRunner: no node named " + startNode);
                lines = new List<string>();
            }
            Continue(run, 0);
        }

        /// <summary>
        /// Moves on only for the current run's current line, so a stale or repeated callback does nothing.
        /// </summary>
        private void Continue(int forRun, int at)
        {
            if (forRun != run || at != next)
            {
                return;
            }
            if (next < lines.Count)
            {
                int line = next++;
                view.RunLine(lines[line], () => Continue(forRun, line + 1));
            }
            else
            {
                next = -1;
                view.DialogueComplete();
            }
        }
    }
}
