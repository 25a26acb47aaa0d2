using UnityEngine;

public class HighScore {
    public const int SCORE_LIST_SIZE = 10;
    private int[] Scores = new int[SCORE_LIST_SIZE];
    private string[] Names = new string[SCORE_LIST_SIZE];
    private int MyLastEntered = -1;

    public HighScore() {
        for(int i = 0; i < SCORE_LIST_SIZE; ++i) {
            this.Scores[i] = PlayerPrefs.GetInt("HighScore_" + i + "_Score", 0);
            this.Names[i] = PlayerPrefs.GetString("HighScore_" + i + "_Name", "");
        }
    }

    public int LastEntered {
        get { return MyLastEntered; }
    }

    /// <summary>
    /// Check to see if a value qualifies as a new high score.
    /// </summary>
    /// <returns>-1 if score does not qualify as a new high score, otherwise the index
    /// the new score would take</returns>
    public int CheckScore(int new_score) {
        for(int i = 0; i < SCORE_LIST_SIZE; ++i) {
            if(this.Scores[i] < new_score) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Add a new score to the list and save it.
    /// </summary>
    /// <returns>-1 if score not added, 0 if added to first place, etc.</returns>
    public int AddScore(int new_score, string new_name) {
        int pos = this.CheckScore(new_score);
        if(pos >= 0) {
            // shift all the scores below the new one downward
            int max_ix = SCORE_LIST_SIZE - 1;
            for(int i = max_ix; i > pos; --i) {
                this.Scores[i] = this.Scores[i - 1];
                this.Names[i] = this.Names[i - 1];
                PlayerPrefs.SetInt("HighScore_" + i + "_Score", this.Scores[i]);
                PlayerPrefs.SetString("HighScore_" + i + "_Name", this.Names[i]);
            }
            // insert the new score in place
            this.Scores[pos] = new_score;
            this.Names[pos] = new_name;
            PlayerPrefs.SetInt("HighScore_" + pos + "_Score", Scores[pos]);
            PlayerPrefs.SetString("HighScore_" + pos + "_Name", Names[pos]);
            PlayerPrefs.Save();
        }
        // Make this available should we ever try to find out later
        this.MyLastEntered = pos;
        return pos;
    }

    public int GetHighScoreList(out int[] scores, out string[] names) {
        scores = Scores;
        names = Names;
        return MyLastEntered;
    }

    public int GetScore(int index) {
        if(index < 0 || index >= SCORE_LIST_SIZE) {
            return 0;
        }
        return this.Scores[index];
    }

}
