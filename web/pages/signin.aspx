<%@ Page Language="C#" %>signin
