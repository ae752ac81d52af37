/*
 * Reading states; bookshelf also covers the main view before any search.
 */
namespace YouData
{
  //状态类型
  public enum Status_type
  {
    bookshelf,//主界面的（如果搜索为空，则是还为搜索）
    search,//主界面的搜索状态
    update,//主界面更新
    read,//去阅读状态
    del,//删除状态
    clean,//清空状态
    save//保存状态
  }
}
