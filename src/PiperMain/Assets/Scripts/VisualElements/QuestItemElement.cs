/*
 * Shows one quest as a checkbox-style title line with an optional description underneath. The
 * title text is rebuilt from the stored title and the completion flag whenever either one changes.
 * Completion and visibility are expressed through the "completed" and "offscreen" class names, and
 * a new item starts off screen and not completed.
 */
using UnityEngine.UIElements;

public class QuestItemElement : VisualElement
{
    private readonly Label titleLabel;
    private readonly Label descriptionLabel;
    private string _title = "";

    public bool isCompleted { get; private set; }

    public string title
    {
        get { return _title; }
        set
        {
            _title = value;
            UpdateTitle();
        }
    }

    public string description
    {
        get { return descriptionLabel.text; }
        set
        {
            descriptionLabel.text = value;
            // A null or empty description takes the label out of layout instead of leaving a blank
            // line.
            descriptionLabel.style.display = string.IsNullOrEmpty(value) ? DisplayStyle.None : DisplayStyle.Flex;
        }
    }

    public QuestItemElement()
    {
        AddToClassList("quest-item");

        titleLabel = new Label { name = "quest-title" };
        titleLabel.AddToClassList("hudtext");
        Add(titleLabel);

        descriptionLabel = new Label { name = "quest-description" };
        descriptionLabel.AddToClassList("hudtext-small");
        Add(descriptionLabel);

        description = "";
        setCompleted(false);
        SetOffScreen();
    }

    public void setCompleted(bool completed)
    {
        isCompleted = completed;
        EnableInClassList("completed", completed);
        UpdateTitle();
    }

    private void UpdateTitle()
    {
        // Example: the title "Find fuel" reads "[ ] Find fuel" and becomes "[x] Find fuel" once
        // completed.
        titleLabel.text = (isCompleted ? "[x] " : "[ ] ") + _title;
    }

    public void SetOnScreen()
    {
        RemoveFromClassList("offscreen");
    }

    public void SetOffScreen()
    {
        AddToClassList("offscreen");
    }
}
