namespace framework_business { }
