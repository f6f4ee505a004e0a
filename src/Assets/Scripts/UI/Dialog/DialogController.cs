/*
 * Runs branching dialogs loaded from the Dialogs JSON resource. A node shows text and either
 * follows the first of its next nodes whose conditions pass, or offers its passing option nodes as
 * answers. Nodes can run whitespace-separated commands that change dialog variables, quests, the
 * inventory, activators or the scene, and conditions test that state. StartDialog locks input, and
 * a coroutine then walks the nodes through DialogUI until a node has neither options nor next,
 * then unlocks input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mutable box through which DialogUI.ReadLine hands the chosen option index back, because an
/// iterator cannot return a value.
/// </summary>
public class OptionChooser
{
    public int result;
}

public class DialogController : Singleton<DialogController>
{

    /// <summary>
    /// One dialog step, looked up by name. answer is the text shown when the node is offered as an
    /// option, and condition and command hold whitespace-separated expressions.
    /// </summary>
    [System.Serializable]
    class Node
    {
        public string name;
        public string text;

        public string[] next;
        public string answer;

        public string[] option;
        public string[] condition;
        public string[] command;
    }

    /// <summary>
    /// A top-level JSON wrapper, needed because JsonUtility cannot parse a bare array.
    /// </summary>
    class Dialogs
    {
        public Node[] nodes;
    }

    public DialogUI dialogueUI;
    public DialogContainer dialogueContainer;

    Dictionary<string, Node> dialogData;
    Dictionary<string, Activator> activators;
    Dictionary<string, Command> commands;
    Dictionary<string, Condition> conditions;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        activators = new Dictionary<string, Activator>();

        dialogData = new Dictionary<string, Node>();
        string json = Resources.Load<TextAsset>("Dialogs").text;
        Dialogs value = JsonUtility.FromJson<Dialogs>(json);
        foreach (Node node in value.nodes)
        {
            // A later node with the same name replaces an earlier one.
            dialogData[node.name] = node;
        }

        // Each handler receives the whole split line, with the command name itself at index 0.
        commands = new Dictionary<string, Command>();
        commands["set"] = CommandSet;
        commands["activate"] = CommandActivate;
        commands["takequest"] = CommandTakeQuest;
        commands["completequest"] = CommandCompleteQuest;
        commands["setqueststate"] = CommandSetQuestState;
        commands["advancequest"] = CommandAdvanceQuest;
        commands["removeitem"] = CommandRemoveItem;
        commands["additem"] = CommandAddItem;

        commands["loadlevel"] = CommandLoadLevel;

        // Condition names not in this table are treated as comparisons; see EvaluateCondition.
        conditions = new Dictionary<string, Condition>();
        conditions["noquest"] = ConditionNoQuest;
        conditions["questnotopened"] = ConditionQuestNotOpened;
        conditions["questopened"] = ConditionQuestOpened;
        conditions["queststate"] = ConditionQuestState;
        conditions["questclosed"] = ConditionQuestClosed;
        conditions["hasitem"] = ConditionHasItem;
        conditions["itemamount"] = ConditionItemAmount;
    }

    public void StartDialog(string nodeName, Sprite avatar)
    {
        // The matching unlock is the last step of RunDialog, so input stays locked for the whole
        // walk.
        Singleton<InputController>.instance.LockInput(LockChannel.Dialog);
        StartCoroutine(RunDialog(nodeName, avatar));
    }

    IEnumerator RunDialog(string nodeName, Sprite avatar)
    {
        yield return dialogueUI.StartDialog(avatar);

        OptionChooser optionChooser = new OptionChooser();

        do
        {
            // An unknown node name throws KeyNotFoundException here.
            Node node = dialogData[nodeName];
            Node[] nextNodes = null;
            // Options are filtered before commands run, so their conditions see the state from
            // before this node's commands.
            if (node.option != null)
            {
                nextNodes = FilterOptions(node.option);
            }

            if (node.command != null)
            {
                foreach (string command in node.command)
                {
                    PerformCommand(command);
                }
            }

            // Either there are no options or none survived the filter: show the text and continue
            // through next.
            if (nextNodes == null || nextNodes.Length == 0)
            {
                // A null text skips waiting, so a text-less node chains straight on to its next
                // node.
                if (node.text != null) yield return dialogueUI.ReadLine(node.text, null, null);
                if (node.next == null)
                {
                    // continue jumps to the while test, which is now false and ends the walk.
                    nodeName = null;
                    continue;
                } else
                {
                	nodeName = FilterNextNodes(nodeName, node.next);
                }
            } else
            {
                string[] options = GetAnswersFromNodes(nextNodes);
                if (node.text != null || (options != null && options.Length > 0)) 
                    yield return dialogueUI.ReadLine(node.text, options, optionChooser);

                // result indexes the filtered list, so button i maps to the i-th option that
                // passed its conditions.
                nodeName = nextNodes[optionChooser.result].name;
            }
        } while (nodeName != null);

        yield return dialogueUI.EndDialog();
        Singleton<InputController>.instance.UnlockInput(LockChannel.Dialog);
    }

    public void PerformCommand(string command)
    {
        // Split() with no arguments splits on whitespace, so "set $count 5" gives "set", "$count"
        // and "5". Repeated spaces produce empty entries and shift the indices.
        string[] splits = command.Split();
        string commandName = splits[0];

        if (!commands.ContainsKey(commandName))
        {
            throw new System.Exception("unknown command: " + commandName);
        }

        commands[commandName](splits);

    }

    delegate void Command(string[] splits);
    delegate bool Condition(string[] splits);

    string[] GetAnswersFromNodes(Node[] nodes)
    {
        if (nodes == null || nodes.Length == 0) return null;
        List<string> answers = new List<string>();
        foreach (Node node in nodes) answers.Add(node.answer);
        return answers.ToArray();
    }

    /// <summary>
    /// Returns the first listed node that has no conditions or passes all of them. If none
    /// qualifies it throws, ending the coroutine before input is unlocked.
    /// </summary>
    string FilterNextNodes(string parentNode, string[] nodeNames)
    {
        foreach(string name in nodeNames) {
            Node node = dialogData[name];
            if (node.condition == null || EvaluateConditions(node.condition))
            {
                return node.name;
            }
        }

        throw new System.Exception("no valid nodes from: " + parentNode);
    }

    /// <summary>
    /// Keeps option nodes in their listed order and drops those whose conditions fail. It may
    /// return an empty array, which RunDialog treats the same as having no options.
    /// </summary>
    Node[] FilterOptions(string[] options)
    {
        if (options == null || options.Length == 0) return null;
        List<Node> nodes = new List<Node>();

        foreach(string name in options)
        {
            Node node = dialogData[name];
            if (node.condition != null && !EvaluateConditions(node.condition)) continue;
            nodes.Add(node);
        }

        return nodes.ToArray();
    }

    /// <summary>
    /// Every condition must hold. TrueForAll stops at the first false and returns true for an empty
    /// array.
    /// </summary>
    bool EvaluateConditions(string[] conditions)
    {
        return System.Array.TrueForAll(conditions, delegate (string condition) {
            return EvaluateCondition(condition);
        });
    }

    /// <summary>
    /// A known name calls its handler, as in "hasitem key". Anything else must read "left op
    /// right", as in "$count &gt;= 3", where each side is a $ variable or an integer literal.
    /// </summary>
    bool EvaluateCondition(string condition)
    {
        string[] splits = condition.Split();

        if (conditions.ContainsKey(splits[0])) {
            return conditions[splits[0]](splits);
        } else
        {
            return MathComparision(GetValue(splits[0]), GetValue(splits[2]), splits[1]);
        }

    }

    /// <summary>
    /// Only ==, &gt;, &lt;, &lt;= and &gt;= are recognised; anything else, including !=, throws.
    /// </summary>
    bool MathComparision(int value1, int value2, string operat)
    {
        switch (operat)
        {
            case "==": return value1 == value2;
            case ">": return value1 > value2;
            case "<": return value1 < value2;
            case "<=": return value1 <= value2;
            case ">=": return value1 >= value2;
            default: throw new System.Exception("unsupported operand type");
        }
    }

    /// <summary>
    /// A leading $ reads the named dialog variable, which is 0 if never set. Otherwise the text is
    /// parsed as an int, and a non-number throws.
    /// </summary>
    int GetValue(string variable)
    {
        if (variable[0] == '$')
        {
            string key = variable.Substring(1);
            return dialogueContainer.GetInt(key);
        }
        else
        {
            return int.Parse(variable);
        }
    }

    /// <summary>
    /// A later registration with the same key replaces the earlier activator.
    /// </summary>
    public void RegisterActivator(string key, Activator activator)
    {
        activators[key] = activator;
    }

    #region commands

    public void CommandAddItem(string[] splits)
    {
        Singleton<InventoryController>.instance.AddItem(splits[1]);
    }

    /// <summary>
    /// Expects "set $name value". The leading $ is stripped so the key matches what GetValue reads.
    /// </summary>
    public void CommandSet(string[] splits)
    {
        dialogueContainer.SetInt(splits[1].Substring(1), int.Parse(splits[2]));
    }

    /// <summary>
    /// Throws KeyNotFoundException if no Activator registered this key, for example before that
    /// Activator's Start has run.
    /// </summary>
    public void CommandActivate(string[] splits)
    {
        activators[splits[1]].Activate();
    }

    public void CommandTakeQuest(string[] splits)
    {
        Singleton<QuestController>.instance.TakeQuest(splits[1]);
    }

    public void CommandCompleteQuest(string[] splits)
    {
        Singleton<QuestController>.instance.CompleteQuest(splits[1]);
    }

    public void CommandSetQuestState(string[] splits)
    {
        Singleton<QuestController>.instance.SetState(splits[1], int.Parse(splits[2]));
    }

    public void CommandAdvanceQuest(string[] splits)
    {
        Singleton<QuestController>.instance.AdvanceQuest(splits[1]);
    }

    public void CommandRemoveItem(string[] splits)
    {
        Singleton<InventoryController>.instance.RemoveItem(splits[1]);
    }

    public void CommandLoadLevel(string[] splits)
    {
        GlobalSaver.instance.LoadeScene(splits[1]);
    }

    #endregion

    #region conditions

    bool ConditionHasItem(string[] splits)
    {
        return Singleton<InventoryController>.instance.HasItem(splits[1]);
    }

    bool ConditionNoQuest(string[] splits)
    {
        return !Singleton<QuestController>.instance.HasQuest(splits[1]);
    }

    bool ConditionQuestNotOpened(string[] splits)
    {
        return !Singleton<QuestController>.instance.QuestOpened(splits[1]);
    }

    bool ConditionQuestOpened(string[] splits)
    {
        return Singleton<QuestController>.instance.QuestOpened(splits[1]);
    }

    /// <summary>
    /// Expects "itemamount item op number", for example "itemamount key &gt;= 2".
    /// </summary>
    bool ConditionItemAmount(string[] splits)
    {
        int itemAmount = Singleton<InventoryController>.instance.ItemAmount(splits[1]);
        return MathComparision(itemAmount, int.Parse(splits[3]), splits[2]);
    }

    bool ConditionQuestState(string[] splits)
    {
        QuestController qc = Singleton<QuestController>.instance;
        // A closed quest, or one never taken, makes this false, so the comparison applies only to
        // a held, unclosed quest.
        if (qc.QuestClosed(splits[1]) || !qc.HasQuest(splits[1])) return false;

        int questState = qc.GetState(splits[1]);
        return MathComparision(questState, int.Parse(splits[3]), splits[2]);
    }

    bool ConditionQuestClosed(string[] splits)
    {
        return Singleton<QuestController>.instance.QuestClosed(splits[1]);
    }

    #endregion
}
