/*
 * Masks or detects keywords in a string. A keyword matches when its characters appear in order,
 * ignoring case, with up to filter_deep other characters allowed between neighbours, and each
 * keyword is searched repeatedly until no match is left.
 */
using System;
using UnityEngine;

public class WordFilter : MonoBehaviour {

    public string[] s_filters;

    /// <summary>
    /// Returns true when anything matched; with check_only it returns at the first match and leaves
    /// result_str as the possibly trimmed input.
    /// </summary>
    public bool filter(string content, out string result_str, int filter_deep = 1, bool check_only = false, bool bTrim = false, string replace_str = "*")
    {
        string strContent = content;
        if(bTrim)  //是否过滤左右两边的空格
            strContent = strContent.Trim();
        result_str = strContent; //传出结果
        if (s_filters == null)  //检查设置是为空
            return false;
        bool ret = false; //返回值
        foreach (string sf in s_filters)
        {

            string s_filter = sf.Replace(replace_str, string.Empty);  //st_filter为关键字,过滤 之前做预处理 去除替代字符串比如* 如t*t -->tt
            if (s_filter.Length == 0)  //检查关键字是否为空
                continue;

            bool loop = true;
            while (loop)
            {
                int start = -1;
                int end = -1;
                for (int i = 0; i < s_filter.Length; i++)
                {
                    string s = s_filter.Substring(i, 1);
                    if (s == replace_str)  //替代字符不需要再判断
                        continue;

                    //每个关键字的字符 都必须存在于当前待处理的字符串中。 上层的循环保证 即使找到一个匹配者 依然重走其他关键字查找过程。
                    if (end + 1 >= strContent.Length)
                    {
                        //匹配没有找到
                        loop = false;
                        break;
                    }
                    int pos = strContent.IndexOf(s, end + 1, System.StringComparison.OrdinalIgnoreCase);
                    if (pos == -1)
                    {
                        //匹配没有找到
                        loop = false;
                        break;
                    }

                    //两个匹配相隔过度: 从这次首字的下一个位置重新查找
                    if (i > 0 && pos - end > filter_deep + 1)
                    {
                        end = start;
                        start = -1;
                        i = -1;
                        continue;
                    }

                    end = pos;
                    if (start == -1)
                        start = pos;

                
                }

                if (loop)
                {
                    if (check_only)
                        return true;

                    ret = true;
                    string replace = strContent.Substring(0, start);
                    // Each matched position from start to end, gaps included, gets one
                    // replace_str, so "aXb" becomes "***" and, for a one-character replace_str,
                    // the length is unchanged.
                    for (int j = start; j <= end; j++)
                    {
                        replace += replace_str;
                    }
                    string others = strContent.Substring(end + 1);
                    // The while loop then searches the updated string again, so every occurrence
                    // of this keyword is masked.
                    strContent = replace + others;
                }
                
            }
        }
        result_str = strContent;
        return ret;
    }

}
