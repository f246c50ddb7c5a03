/*
 * Holds one tutorial's setup: its id, the entity it opens, the tutorials that come before it and
 * its sequences. Sequences can be sorted in place by SequenceNum, and their dialog text keys are
 * gathered lazily.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialContents : MonoBehaviour
{
    [SerializeField]
    private string openingEntityName = string.Empty;

    [SerializeField]
    List<TutorialContents> previousTutorialContents = null;

    [SerializeField]
    private string id;

    [SerializeField]
    private List<TutorialSequence> sequences;

    private List<string> cacheTextListNames;

    /// <summary>
    /// The list is built on first read from each sequence's dialog text key, in the list order at
    /// that moment. Later changes to sequences, including sorting, do not rebuild it.
    /// </summary>
    public List<string> CacheTextListNames
    {
        get
        {
            if (cacheTextListNames == null)
            {
                cacheTextListNames = new List<string>();
                foreach (TutorialSequence seq in sequences)
                {
                    cacheTextListNames.Add(seq.Dialog.textKey);
                }
            }
            return cacheTextListNames;
        }
    }

    public string OpeningEntityName
    {
        get
        {
            return openingEntityName;
        }
    }
    public string Id
    {
        get
        {
            return id;
        }
    }

    public List<TutorialContents> PreviousTutorialContents
    {
        get
        {
            return previousTutorialContents;
        }
    }

    public List<TutorialSequence> Sequences
    {
        get
        {
            return sequences;
        }
    }

    /// <summary>
    /// Returns 0 for an empty list, and also when every SequenceNum is zero or negative.
    /// </summary>
    public int GetMaxSequenceNum()
    {
        int maxNum = 0;
        foreach (TutorialSequence seq in sequences)
        {
            if (maxNum < seq.SequenceNum) maxNum = seq.SequenceNum;
        }

        return maxNum;
    }

    public void SortSequenceByNum()
    {
        // Sorts ascending by SequenceNum; List.Sort is not stable, so sequences with equal numbers
        // may swap places.
        sequences.Sort(delegate(TutorialSequence a, TutorialSequence b)
        {
            if (a.SequenceNum > b.SequenceNum) return 1;
            if (a.SequenceNum < b.SequenceNum) return -1;
            return 0;
        });
    }
}
